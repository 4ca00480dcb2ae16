/*
 * Wraps a marshal-by-reference object in a remoting reference that keeps its own type across
 * serialization and, once deserialized, resolves either locally or through a proxy.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.Runtime.Remoting.Messaging;
using iAnywhere.MobiLink.Script;

namespace iAnywhere.MobiLink {
    [Serializable]
    internal sealed class MLScriptLoaderRef : ObjRef {

        private MLScriptLoaderRef() {}

        public MLScriptLoaderRef(MarshalByRefObject o, Type t) : base(o, t) {
        }

        public MLScriptLoaderRef(SerializationInfo i, StreamingContext c)
             : base(i, c) {
        }

        public override void GetObjectData(SerializationInfo s, StreamingContext c) {
            base.GetObjectData(s, c);
            // Without this SetType call the stream would name plain ObjRef, and the GetRealObject
            // override would never be reached.
            s.SetType(GetType());
        }

        public override object GetRealObject(StreamingContext context)	
        {
            if (IsFromThisAppDomain() || IsFromThisProcess()) {
                return base.GetRealObject(context);
            }
            else {
                // References from outside this process get a proxy built from this reference.
                return RemotingServices.Unmarshal(this);
            }
        }
    } // class MLScriptLoaderRef

} // namespace iAnywhere.MobiLink
