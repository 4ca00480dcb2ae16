/*
 * Serializes a remoting object reference under its own type so that, after deserialization, the
 * referenced object resolves directly or through an unmarshalled proxy, based on where it came
 * from.
 */
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Proxies;
using System.Runtime.Serialization;
using System.Runtime.Remoting.Messaging;
using iAnywhere.MobiLink.Script;

namespace iAnywhere.MobiLink {
    [Serializable]
    internal sealed class MLServerContextRef : ObjRef {

        private MLServerContextRef() {}

        public MLServerContextRef(MarshalByRefObject o, Type t) : base(o, t) {
        }

        /// <summary>
        /// The formatter calls this when the stream names this type, which GetObjectData arranges;
        /// it restores the fields written by base.GetObjectData.
        /// </summary>
        public MLServerContextRef(SerializationInfo i, StreamingContext c)
             : base(i, c) {
        }

        public override void GetObjectData(SerializationInfo s, StreamingContext c) {
            base.GetObjectData(s, c);
            s.SetType(GetType());
        }

        public override object GetRealObject(StreamingContext context)	
        {
            if (IsFromThisAppDomain() || IsFromThisProcess()) {
                return base.GetRealObject(context);
            }
            else {
                return RemotingServices.Unmarshal(this);
            }
        }
    } // class MLServerContextRef

} // namespace iAnywhere.MobiLink
