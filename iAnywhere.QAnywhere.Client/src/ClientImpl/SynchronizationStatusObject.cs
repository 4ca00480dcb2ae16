/*
 * Holds a user string and an integer flag, reachable both as properties and through GetVal and
 * SetVal by the exact keys Ml_user and Sync_flag.
 */
using iAnywhere.QAnywhere.Client;

namespace iAnywhere.QAnywhere.ClientImpl
{
    internal class SynchronizationStatusObject : BaseObj
    {

        private string agentId;
        private int status;
	
	    public object GetVal(string key)
	    {
		    if(key == "Ml_user")
			    return Ml_user;
		    else if(key == "Sync_flag")
			    return Sync_flag;
		    return null;
	    }
        /// <summary>
        /// Unknown keys are ignored, and a Sync_flag value that is not a boxed int throws
        /// InvalidCastException.
        /// </summary>
        public void SetVal(string key, object val)
        {
            if (key == "Ml_user")
                Ml_user = (string)val;
            else if (key == "Sync_flag")
                Sync_flag = (int)val;
        }

	    public string Ml_user{
		    get{ 
			    return agentId;
		    }
		    set{
			    agentId = value; 
		    }
	    }

	    public int Sync_flag{
            get
            {
			    return status;
		    }
		    set{
			    status = value;
		    }
	    }
    }
}
