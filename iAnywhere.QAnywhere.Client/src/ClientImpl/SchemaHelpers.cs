/*
 * Defines, for each of nine client tables, a repository wrapper and a schema helper that describes
 * that table. Each helper returns a table name with the ml_qa_user_group prefix, a short
 * correlation alias and the key property names, and some helpers also return include or exclude
 * lists of property names. Each wrapper's constructor first passes the BeanRepositoryDB to the
 * DelegatingBeanRepository base and then calls initialize on it with its helper and one object
 * type, given twice. Each no-sync helper matches its synced twin in alias and keys and differs
 * only in TableName.
 */
using iAnywhere.QAnywhere.Client;

namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// Binds the wrapped repository to the synced message content table. The base receives repos
    /// before initialize runs, and MessageObject is passed as both type arguments.
    /// </summary>
    internal class ContentRepositoryDB : DelegatingBeanRepository
    {
        public ContentRepositoryDB(BeanRepositoryDB repos)
            : base(repos)
        {
            repos.initialize(new ContentRepositorySchemaHelper(),typeof(MessageObject),typeof(MessageObject)); 
        }
    }

    /// <summary>
    /// With MsgId and SeqNo together as keys, rows that share a MsgId are told apart by SeqNo.
    /// </summary>
    internal class ContentRepositorySchemaHelper : SchemaHelperAdapter 
    {
        public override string TableName
        {
            get
            {
                return "ml_qa_user_group.ml_qa_repository_content_client";
            }
        }

        public override string CorrelationName
        {
            get
            {
                // This is the same alias the no-sync content helper returns, so the two helpers
                // differ only in TableName.
                return "mrc";
            }
        }

        public override string[] Keys
        {
            get
            {
                // Each getter builds a new array, so a caller that edits the returned array
                // changes nothing for later calls.
                return new string[] {"MsgId", "SeqNo"};
            }
        }

        public override string[] IncludeReadableProps
        {
            get
            {
                return new string[]{"MsgId","SeqNo","Content"};
            }
        }

        public override string[] IncludeWritableProps
        {
            get
            {
                // The writable list is the readable list itself, so editing IncludeReadableProps
                // changes both, though each call still yields a fresh array.
                return IncludeReadableProps;
            }
        }
    }

    /// <summary>
    /// Same shape as ContentRepositoryDB, bound to the no-sync content table through its own
    /// helper.
    /// </summary>
    internal class ContentNoSyncRepositoryDB : DelegatingBeanRepository
    {
        public ContentNoSyncRepositoryDB(BeanRepositoryDB repos)
            : base(repos)
        {
            repos.initialize(new ContentNoSyncRepositorySchemaHelper(), typeof(MessageObject), typeof(MessageObject));
        }
    }

    internal class ContentNoSyncRepositorySchemaHelper : SchemaHelperAdapter
    {
        public override string TableName
        {
            get
            {
                return "ml_qa_user_group.ml_qa_repository_content_client_nosync";
            }
        }

        public override string CorrelationName
        {
            get
            {
                return "mrc";
            }
        }

        public override string[] Keys
        {
            get
            {
                return new string[] { "MsgId", "SeqNo" };
            }
        }

        public override string[] IncludeReadableProps
        {
            get
            {
                return new string[] { "MsgId", "SeqNo", "Content" };
            }
        }

        public override string[] IncludeWritableProps
        {
            get
            {
                return IncludeReadableProps;
            }
        }
    }

    internal class RepositoryDB : DelegatingBeanRepository
    {
        public RepositoryDB(BeanRepositoryDB repos)
            : base(repos)
        {
            repos.initialize(new RepositorySchemaHelper(),typeof(MessageObject),typeof(MessageObject)); 
        }
    }

    /// <summary>
    /// Keyed by MsgId alone, this helper names Props and Content where the content helpers name
    /// SeqNo and Content.
    /// </summary>
    internal class RepositorySchemaHelper : SchemaHelperAdapter 
    {
        public override string TableName
        {
            get
            {
                return "ml_qa_user_group.ml_qa_repository_client";
            }
        }

        public override string CorrelationName
        {
            get
            {
                return "mr";
            }
        }

        public override string[] Keys
        {
            get
            {
                return new string[] {"MsgId"};
            }
        }

        public override string[] IncludeReadableProps
        {
            get
            {
                return new string[]{"MsgId","Props","Content"};
            }
        }

        public override string[] IncludeWritableProps
        {
            get
            {
                return IncludeReadableProps;
            }
        }
    }

    /// <summary>
    /// Uses MessagePropsObject rather than MessageObject as the object type for the property table.
    /// </summary>
    internal class MessagePropsRepositoryDB : DelegatingBeanRepository
    {
        public MessagePropsRepositoryDB(BeanRepositoryDB repos)
            : base(repos)
        {
            repos.initialize(new MessagePropsRepositorySchemaHelper(),typeof(MessagePropsObject),typeof(MessagePropsObject)); 
        }
    }

    /// <summary>
    /// Overrides no include or exclude lists, so the properties used are whatever
    /// SchemaHelperAdapter returns by default. The MsgId and Name keys separate properties by name
    /// within a message.
    /// </summary>
    internal class MessagePropsRepositorySchemaHelper : SchemaHelperAdapter 
    {
        public override string TableName
        {
            get
            {
                return "ml_qa_user_group.ml_qa_repository_props_client";
            }
        }

        public override string CorrelationName
        {
            get
            {
                return "mp";
            }
        }

        public override string[] Keys
        {
            get
            {
                return new string[] {"MsgId","Name"};
            }
        }
    }

    internal class HistoryRepositoryDB : DelegatingBeanRepository
    {
        public HistoryRepositoryDB(BeanRepositoryDB repos)
            : base(repos)
        {
            repos.initialize(new HistorySchemaHelper(), typeof(MessageObject), typeof(MessageObject));
        }
    }

    /// <summary>
    /// Writes list nothing, while reads list five names. Four of them are keys, and StatusTime is
    /// the only readable name outside the key.
    /// </summary>
    internal class HistorySchemaHelper : SchemaHelperAdapter
    {
        public override string TableName
        {
            get
            {
                return "ml_qa_user_group.ml_qa_status_history_client_nosync";
            }
        }

        public override string CorrelationName
        {
            get
            {
                return "hs";
            }
        }

        public override string[] Keys
        {
            get
            {
                return new string[] { "MsgId", "Address", "Status", "SyncStatus" };
            }
        }

        public override string[] IncludeWritableProps
        {
            get
            {
                // A new zero-length array is returned, not null.
                return new string[0];
            }
        }

        public override string[] IncludeReadableProps
        {
            get
            {
                return new string[] { "MsgId", "Address", "Status", "StatusTime", "SyncStatus" };
            }
        }
    }

    internal class MessagePropsNoSyncRepositoryDB : DelegatingBeanRepository
    {
        public MessagePropsNoSyncRepositoryDB(BeanRepositoryDB repos)
            : base(repos)
        {
            repos.initialize(new MessagePropsNoSyncRepositorySchemaHelper(), typeof(MessagePropsObject), typeof(MessagePropsObject));
        }
    }

    /// <summary>
    /// No-sync twin of MessagePropsRepositorySchemaHelper. It also leaves the property lists to the
    /// adapter's defaults.
    /// </summary>
    internal class MessagePropsNoSyncRepositorySchemaHelper : SchemaHelperAdapter
    {
        public override string TableName
        {
            get
            {
                return "ml_qa_user_group.ml_qa_repository_props_client_nosync";
            }
        }

        public override string CorrelationName
        {
            get
            {
                return "mp";
            }
        }

        public override string[] Keys
        {
            get
            {
                return new string[] { "MsgId", "Name" };
            }
        }
    }

    internal class DeliveryRepositoryDB : DelegatingBeanRepository
    {
        public DeliveryRepositoryDB(BeanRepositoryDB repos)
            : base(repos)
        {
            repos.initialize(new DeliveryRepositorySchemaHelper(),typeof(MessageObject),typeof(MessageObject)); 
        }
    }

    /// <summary>
    /// Unlike the other helpers this one gives exclusion lists. SeqNo is named in both lists, while
    /// Verbiage, Props and Content are named only for reads, so those three are not held back from
    /// writes. Rows are keyed by MsgId and Address.
    /// </summary>
    internal class DeliveryRepositorySchemaHelper : SchemaHelperAdapter 
    {
        public override string TableName
        {
            get
            {
                return "ml_qa_user_group.ml_qa_delivery_client";
            }
        }

        public override string CorrelationName
        {
            get
            {
                return "dr";
            }
        }

        public override string[] Keys
        {
            get
            {
                return new string[] {"MsgId","Address"};
            }
        }

        public override string[] ExcludeReadableProps 
        {
            get 
            {
                return new string[]{"Verbiage","Props","Content","SeqNo"}; 
            }
        }

        public override string[] ExcludeWritableProps
        {
            get
            {
                return new string[]{"SeqNo"}; 
            }
        }

    }

    internal class GlobalPropsRepositoryDB : DelegatingBeanRepository
    {
        public GlobalPropsRepositoryDB(BeanRepositoryDB repos)
            : base(repos)
        {
            repos.initialize(new GlobalPropsRepositorySchemaHelper(),typeof(GlobalPropertyObject),typeof(GlobalPropertyObject)); 
        }
    }

    /// <summary>
    /// Uses GlobalPropertyObject, keyed by Client and Name, and leaves the property lists to the
    /// adapter's defaults.
    /// </summary>
    internal class GlobalPropsRepositorySchemaHelper : SchemaHelperAdapter 
    {
        public override string TableName
        {
            get
            {
                return "ml_qa_user_group.ml_qa_global_props_client";
            }
        }

        public override string CorrelationName
        {
            get
            {
                return "gr";
            }
        }

        public override string[] Keys
        {
            get
            {
                return new string[] {"Client", "Name"};
            }
        }
    }

    internal class GlobalPropsNoSyncRepositoryDB : DelegatingBeanRepository
    {
        public GlobalPropsNoSyncRepositoryDB(BeanRepositoryDB repos)
            : base(repos)
        {
            repos.initialize(new GlobalPropsNoSyncRepositorySchemaHelper(), typeof(GlobalPropertyObject), typeof(GlobalPropertyObject));
        }
    }

    /// <summary>
    /// No-sync twin of GlobalPropsRepositorySchemaHelper, with the same alias and keys.
    /// </summary>
    internal class GlobalPropsNoSyncRepositorySchemaHelper : SchemaHelperAdapter
    {
        public override string TableName
        {
            get
            {
                return "ml_qa_user_group.ml_qa_global_props_client_nosync";
            }
        }

        public override string CorrelationName
        {
            get
            {
                return "gr";
            }
        }

        public override string[] Keys
        {
            get
            {
                return new string[] { "Client", "Name" };
            }
        }
    }
}
