/*
 * Supports remoting across application domains and loading of one XML schema. AsmLoaderRef is a
 * remoting reference that records its own type on serialization, so deserializing it yields the
 * local object or a proxy. uploaded_ptr passes a native pointer by reference, and RemapXsdResolver
 * redirects one schema name to a fixed directory.
 */
using System;
using System.IO;
using System.Runtime.Remoting;
using System.Runtime.Serialization;
using System.Xml;

namespace iAnywhere.MobiLink
{
    [Serializable]
    sealed class AsmLoaderRef : ObjRef
    {
        private AsmLoaderRef()
            : base()
        {
        }
        public AsmLoaderRef(System.MarshalByRefObject o, Type t)
            : base(o, t)
        {
        }
        public AsmLoaderRef(System.Runtime.Serialization.SerializationInfo i,
            System.Runtime.Serialization.StreamingContext c)
            : base(i, c)
        {
        }
        public override void GetObjectData(SerializationInfo s, StreamingContext c)
        {
            base.GetObjectData(s, c);
            // Replaces the recorded type with AsmLoaderRef, so deserialization rebuilds this
            // subclass and calls its GetRealObject.
            s.SetType(GetType());
        }
        public override object GetRealObject(StreamingContext context)
        {
            if (IsFromThisAppDomain() || IsFromThisProcess())
            {
                return base.GetRealObject(context);
            }

            // Outside the current domain and process, a proxy is built instead.
            return RemotingServices.Unmarshal(this);
        }
    }

    public class uploaded_ptr : MarshalByRefObject
    {
        public IntPtr upload_transaction_ptr;
        public uploaded_ptr(IntPtr native_ptr)
        {
            upload_transaction_ptr = native_ptr;
        }
    }


    public class RemapXsdResolver : XmlUrlResolver
    {
        private string _forcedBase;
        public RemapXsdResolver(string forcedBase)
        {
            // Made absolute once, against the current directory at construction.
            _forcedBase = new DirectoryInfo(forcedBase).FullName;
        }
        public override Uri ResolveUri(Uri baseUri, string relativeUri)
        {
            // Only this exact name is redirected; every other URI keeps default resolution.
            if (relativeUri == "mlDomConfig.xsd")
            {
                return new Uri("file:\\\\\\" + _forcedBase + "\\" + relativeUri);
            }
            
            return base.ResolveUri(baseUri, relativeUri);
        }
    }

}
