/*
 * A serializable remoting object reference whose deserialization chooses between the standard
 * ObjRef resolution and unmarshalling a proxy, depending on whether the referenced object sits in
 * this app domain or process.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.Runtime.Remoting.Messaging;

namespace iAnywhere.MobiLink {
    [Serializable]
    internal sealed class MLDBConnectionContextRef : ObjRef {

        private MLDBConnectionContextRef() {}

        public MLDBConnectionContextRef(MarshalByRefObject o, Type t) : base(o, t) {
        }

        public MLDBConnectionContextRef(SerializationInfo i, StreamingContext c)
             : base(i, c) {
        }

        public override void GetObjectData(SerializationInfo s, StreamingContext c) {
            base.GetObjectData(s, c);
            // Recording this subclass as the serialized type makes deserialization rebuild it
            // through the SerializationInfo constructor, so the GetRealObject override below runs
            // instead of the base one.
            s.SetType(GetType());
        }

        public override object GetRealObject(StreamingContext context)	
        {
            if (IsFromThisAppDomain() || IsFromThisProcess()) {
                return base.GetRealObject(context);
            } else {
                return RemotingServices.Unmarshal(this);
            }

        }

    } // class MLDBConnectionContextRef

} // namespace iAnywhere.MobiLink
