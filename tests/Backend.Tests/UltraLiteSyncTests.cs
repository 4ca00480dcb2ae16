/*
 * Tests the client's synchronization side: sync progress and cancelling, upload row counts,
 * notification queues and events, file transfer, user grants and server-sync messages.
 * OpenWithRentals creates a database with a published rental table holding two rows and an
 * unpublished note table holding one, so upload counts can be told apart by publication. Listener
 * records every progress state, tallies the rows sent and can cancel at a chosen state. It also
 * signals an event when a server-sync message arrives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using iAnywhere.Data.UltraLite;
using Xunit;

namespace Backend.Tests
{
	// 002's sync-side jobs on the engine stand-in.
	public class UltraLiteSyncTests
	{
		class Listener : ULSyncProgressListener, ULServerSyncListener
		{
			public readonly List<ULSyncProgressState> States = new List<ULSyncProgressState>();
			public int Sent;
			/// <summary>
			/// -1 matches no state, so by default the listener never cancels.
			/// </summary>
			public ULSyncProgressState CancelAt = (ULSyncProgressState)(-1);
			public readonly ManualResetEvent Invoked = new ManualResetEvent(false);

			public bool SyncProgressed(ULSyncProgressData data)
			{
				States.Add(data.State);
				// Holds the latest total of inserts, updates and deletes sent, not a running sum
				// over calls.
				Sent = data.SentInserts + data.SentUpdates + data.SentDeletes;
				// Returning true asks the sync to cancel.
				return data.State == CancelAt;
			}

			public void ServerSyncInvoked(string messageName) => Invoked.Set();
		}

		static ULConnection OpenWithRentals(out string cs)
		{
			cs = "DBF=" + Path.Combine(TestEnvironment.NewFolder(), "s.udb");
			ULDatabaseManager.CreateDatabase(cs, "page_size=4k");
			var conn = new ULConnection(cs);
			conn.Open();
			foreach (var sql in new[] { "CREATE TABLE rental (id INTEGER PRIMARY KEY, tenant VARCHAR(40))", "CREATE TABLE note (id INTEGER PRIMARY KEY)",
					"CREATE PUBLICATION rentals (TABLE rental)", "INSERT INTO rental VALUES (1, 'Ada')", "INSERT INTO rental VALUES (2, 'Grace')",
					"INSERT INTO note VALUES (1)" })
				new ULCommand(sql, conn).ExecuteNonQuery();
			return conn;
		}

		[Fact]
		public void SyncWalksTheStatesAndUploadsThePublicationsChanges()
		{
			using (var conn = OpenWithRentals(out _))
			{
				// Both inserted rentals are waiting to be uploaded for the publication.
				Assert.Equal(2L, conn.CountUploadRows("rentals", 0));
				// With no user name set, Synchronize is refused as invalid sync info.
				Assert.Equal(ULSQLCode.SQLE_SYNC_INFO_INVALID, Assert.Throws<ULException>(() => conn.Synchronize()).NativeError);

				conn.SyncParms.UserName = "landlord";
				conn.SyncParms.Publications = "rentals";
				var cancelling = new Listener { CancelAt = ULSyncProgressState.STATE_SENDING_DATA };
				// Cancelling while data is being sent fails with SQLE_INTERRUPTED, the last state
				// is STATE_CANCELLED, and both rows are still pending.
				Assert.Equal(ULSQLCode.SQLE_INTERRUPTED, Assert.Throws<ULException>(() => conn.Synchronize(cancelling)).NativeError);
				Assert.Equal(ULSyncProgressState.STATE_CANCELLED, cancelling.States[cancelling.States.Count - 1]);
				Assert.Equal(2L, conn.CountUploadRows("rentals", 0));

				var listener = new Listener();
				conn.Synchronize(listener);
				Assert.Equal(ULSyncProgressState.STATE_STARTING, listener.States[0]);
				Assert.Contains(ULSyncProgressState.STATE_SENDING_TABLE, listener.States);
				Assert.Equal(ULSyncProgressState.STATE_DONE, listener.States[listener.States.Count - 1]);
				// The full sync sends the two rentals, after which the publication has nothing
				// left to upload.
				Assert.Equal(2, listener.Sent);
				Assert.True(conn.SyncResult.UploadOK);
				Assert.Equal(0L, conn.CountUploadRows("rentals", 0));
				Assert.Equal(1L, conn.CountUploadRows("", 0));

				// The delete made while StopSynchronizationDelete is in force is not recorded for
				// upload. The delete made after StartSynchronizationDelete is recorded, so one row
				// is pending.
				conn.StopSynchronizationDelete();
				new ULCommand("DELETE FROM rental WHERE id = 1", conn).ExecuteNonQuery();
				conn.StartSynchronizationDelete();
				new ULCommand("DELETE FROM rental WHERE id = 2", conn).ExecuteNonQuery();
				Assert.Equal(1L, conn.CountUploadRows("rentals", 0));
			}
		}

		[Fact]
		public void NotificationsPassBetweenConnectionsAndTimeOut()
		{
			using (var conn = OpenWithRentals(out var cs))
			using (var other = new ULConnection(cs))
			{
				other.Open();
				other.CreateNotificationQueue("clientq", "");
				// SendNotification returns how many queues received the message: 1 for the queue
				// the other connection created, and 0 for a queue nobody created.
				Assert.Equal(1, conn.SendNotification("clientq", "recv", "tenant=Ada"));
				Assert.Equal(0, conn.SendNotification("agentq", "recv", ""));
				Assert.Equal("recv", other.GetNotification("clientq", 1000));
				// The message name comes back first, and a parameter sent as name=value is then
				// read by its name.
				Assert.Equal("Ada", other.GetNotificationParameter("clientq", "tenant"));
				// The queue is now empty, so a short wait ends in a timeout exception rather than
				// returning.
				Assert.Equal(ULSQLCode.SQLE_EVENT_NOTIFICATION_QUEUE_TIMEOUT, Assert.Throws<ULException>(() => other.GetNotification("clientq", 50)).NativeError);

				conn.DeclareEvent("RentPaid");
				// Once the other connection registers its queue for the event, triggering the
				// event delivers one notification named after it.
				other.RegisterForEvent("RentPaid", null, "clientq", true);
				Assert.Equal(1, conn.TriggerEvent("RentPaid", "amount=700"));
				Assert.Equal("RentPaid", other.GetNotification("clientq", 1000));

				string woken = null;
				// A timeout of -1 waits without limit, so the thread blocks until its wait is
				// cancelled.
				var waiter = new Thread(() => woken = other.GetNotification("clientq", -1));
				waiter.Start();
				while (conn.CancelGetNotification("clientq") == 0) Thread.Sleep(10);
				waiter.Join();
				// A cancelled wait returns an empty string.
				Assert.Equal("", woken);
			}
		}

		[Fact]
		public void FilesTransferBothWays()
		{
			var root = TestEnvironment.NewFolder();
			var local = TestEnvironment.NewFolder();
			// The transfer takes its server-side folder from this environment variable.
			Environment.SetEnvironmentVariable("UL_FILE_TRANSFER_ROOT", root);
			File.WriteAllText(Path.Combine(root, "rates.txt"), "700");
			var download = new ULFileTransfer { FileName = "rates.txt", UserName = "landlord", LocalPath = local };
			Assert.True(download.DownloadFile());
			Assert.True(download.TransferredFile);
			Assert.Equal("700", File.ReadAllText(Path.Combine(local, "rates.txt")));

			File.WriteAllText(Path.Combine(local, "report.txt"), "paid");
			Assert.True(new ULFileTransfer { FileName = "report.txt", UserName = "landlord", LocalPath = local }.UploadFile());
			// An upload lands in a subfolder named after the user.
			Assert.Equal("paid", File.ReadAllText(Path.Combine(root, "landlord", "report.txt")));
			// Downloading a file that does not exist returns false instead of throwing.
			Assert.False(new ULFileTransfer { FileName = "missing.txt", UserName = "landlord", LocalPath = local }.DownloadFile());
		}

		[Fact]
		public void GrantedUsersConnectUntilRevoked()
		{
			using (var conn = OpenWithRentals(out var cs))
			{
				// A granted user can log on. After the revoke the same logon fails, and revoking
				// again reports the user as unknown.
				conn.GrantConnectTo("clerk", "pw");
				using (var clerk = new ULConnection(cs + ";UID=clerk;PWD=pw"))
					clerk.Open();
				conn.RevokeConnectFrom("clerk");
				Assert.Equal(ULSQLCode.SQLE_INVALID_LOGON, Assert.Throws<ULException>(() => new ULConnection(cs + ";UID=clerk;PWD=pw").Open()).NativeError);
				Assert.Equal(ULSQLCode.SQLE_UNKNOWN_USERID, Assert.Throws<ULException>(() => conn.RevokeConnectFrom("clerk")).NativeError);
			}
		}

		// What a sync server's notifier does: post the registered message to the application's window.
		[DllImport("ulnetclient16.dll", CharSet = CharSet.Unicode)]
		static extern int ULNativeSSWPostMessage(string className, string messageName);

		[Fact]
		public void ServerSyncListenerHearsThePostedMessage()
		{
			var listener = new Listener();
			// Registering the listener for a message and window class gives the native post
			// somewhere to go: it returns 1 and the listener's event fires. Registering null
			// removes the listener, after which the post returns 0.
			ULDatabaseManager.SetServerSyncListener("rentals_changed", "RentalsApp", listener);
			Assert.Equal(1, ULNativeSSWPostMessage("RentalsApp", "rentals_changed"));
			Assert.True(listener.Invoked.WaitOne(5000));
			ULDatabaseManager.SetServerSyncListener("rentals_changed", "RentalsApp", null);
			Assert.Equal(0, ULNativeSSWPostMessage("RentalsApp", "rentals_changed"));
		}
	}
}
