/*
 * Signals and waits for synchronization through a sync-status repository, gated by the open flag.
 * Until Initialize, ReceiverInitialize or SimpleInitialize sets the flag, and again after Close
 * clears it, Synchronize, SignalWaiters and WaitOn do nothing, CanSynchronize returns false and
 * GetAgentId returns null. In local-only mode, waiting is a Monitor.Wait on syncLock that is woken
 * by InterruptWaitOn, Close or database events routed to HandleEvent. Otherwise WaitOn calls a
 * stored procedure. Error code -1303 is swallowed by the sync and signal calls, and -299 by the
 * wait.
 */
using System;
using System.Threading;

namespace iAnywhere.QAnywhere.ClientImpl
{

	internal class SASyncAgent : SyncAgent
	{
		private RepositoryFactory	 reposFactory;

		private SyncStatRepository   syncRepos;
		private bool                 localOnly;
		private string			     agentId = null;
		private object				 syncLock = new object();
		private bool				 open = false;

		// packaging Constructor
		public SASyncAgent(RepositoryManagerBase reposMgr, bool localOnly)
		{
			this.localOnly = localOnly;
			// This constructor creates and opens its own factory, which Close later closes. The
			// other constructor leaves reposFactory null, so Close skips that step.
			this.reposFactory = new RepositoryFactoryDB(reposMgr);
			this.reposFactory.Open();
			this.syncRepos = this.reposFactory.CreateSyncStatRepository();
			if (localOnly)
			{
				reposFactory.SetHandler(new DBEventHandler(this.HandleEvent));
			}
		}

		// internal constructor
		public SASyncAgent(RepositoryFactory	 reposFact, bool localOnly)
		{
			this.localOnly = localOnly;
			this.syncRepos = reposFact.CreateSyncStatRepository();
			if (localOnly)
			{
				reposFact.SetHandler(new DBEventHandler(this.HandleEvent));
			}
		}

		public void Synchronize(int  syncFlag, BeanRepositoryTransaction trans)
		{
			if (open)
			{
				try
				{
					this.syncRepos.Update(syncFlag, trans);
				}
				catch (BeanRepositoryException e)
				{
					// Only error code -1303 is swallowed, and any other repository error is
					// rethrown.
					if (e.ErrorCode != -1303)
					{
						throw e;
					}
				}
			}
		}

		public void Synchronize(int syncFlag)
		{
			if (open)
			{
				try
				{
					this.syncRepos.Update(syncFlag);
				}
				catch (BeanRepositoryException e)
				{
					if (e.ErrorCode != -1303)
					{
						throw e;
					}
				}
			}
		}

		// should be called within a transasction
		public void SignalWaiters(BeanRepositoryTransaction trans)
		{
			if (open)
			{
				try
				{
					Object[] args = new Object[0];
					this.syncRepos.CustomStatement("call ml_qa_user_group.ml_qa_signal_waiters()", args, false, trans);
				}
				catch (BeanRepositoryException e)
				{
					if (e.ErrorCode != -1303)
					{
						throw e;
					}
				}
			}
		}

		public bool CanSynchronize(long reposSize, long msgSize)
		{
			// Both size arguments are ignored, and the answer depends only on open.
			return open;
		}
		
		public void WaitOn(int maxWait)
		{
			lock (syncLock)
			{
				if (!open)
				{
					return;
				}
			}
			if (!localOnly)
			{
				try
				{
					// The wait happens inside the stored procedure, which receives an empty string
					// and maxWait. Error -299 is swallowed.
					this.syncRepos.CustomStatement("call ml_qa_user_group.ml_qa_client_wait_hook( ?, ? )", new object[] {"", maxWait}, false);
				}
				catch (BeanRepositoryException e)
				{
					if (e.ErrorCode != -299)
					{
						throw e;
					}
				}
			}
			else
			{
				lock( syncLock )
				{
					// Monitor.Wait returns on a pulse or after maxWait milliseconds. A pulse sent
					// before this wait starts is not remembered.
					Monitor.Wait( syncLock, maxWait);
				}
			}
		}

		public void WaitOn(int maxWait, BeanRepositoryTransaction trans)
		{
			lock (syncLock)
			{
				if (!open)
				{
					return;
				}
			}
			if (!localOnly)
			{
				Object[] args = { "", maxWait };
				try
				{
					this.syncRepos.CustomStatement("call ml_qa_user_group.ml_qa_client_wait_hook( ?, ? )", args, false, trans);
				}
				catch (BeanRepositoryException e)
				{
					if (e.ErrorCode != -299)
					{
						throw e;
					}
				}
			}
			else
			{
				lock (syncLock)
				{
					Monitor.Wait(syncLock, maxWait);
				}
			}
		}

		// internal method to init the agent.
		public void SimpleInitialize()
		{
			if (!open)
			{
				this.open = true;
			}
		}
		public void ReceiverInitialize(String defaultAgentId)
		{
			Initialize(defaultAgentId, null);
		}
		public void Initialize(String defaultAgentId, BeanRepositoryTransaction trans)
		{
			if ( open )
				return;

			SynchronizationStatusObject syncObj = null;
			try
			{
				// Without a transaction, the repository's own Get is used. If no status row
				// exists, NotFoundException leaves agentId null and the agent still opens.
				syncObj = trans == null ? this.syncRepos.Get() : this.syncRepos.Get(trans);
				this.agentId = syncObj.Ml_user;
			}
			catch (NotFoundException)
			{
			}
			open = true;
		}

	
		public void Close()
		{
			lock (syncLock)
			{
				if (!open)
				{
					return;
				}
				// The flag is cleared and, in local mode, one waiter is pulsed inside the same
				// lock. The factory is then closed outside the lock.
				open = false;
				if (localOnly)
				{
					Monitor.Pulse(syncLock);
				}
			}
			if (this.reposFactory != null)
			{
				this.reposFactory.Close();
			}
		}

		public void InterruptWaitOn()
		{
			lock (syncLock)
			{
				// Pulse wakes at most one thread waiting in WaitOn. In non-local mode this method
				// does nothing.
				if (localOnly)
				{
					Monitor.Pulse(syncLock);
				}
			}
		}
		public void HandleEvent(String text)
		{
			// This is registered as the factory's event handler only in local mode. The text is
			// ignored and one waiter is woken.
			lock (syncLock)
			{
				if (localOnly)
				{
					Monitor.Pulse(syncLock);
				}
			}
		}

		public String GetAgentId()
		{
			return open ? this.agentId : null;
		}
	}
}
