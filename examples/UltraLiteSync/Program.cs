// The embedded database provider's sync-side jobs: synchronization with a progress listener,
// notifications between two connections, file transfer both ways, and users. The sync server
// and the file server are the engine stand-in's: files are served from the folder that
// UL_FILE_TRANSFER_ROOT names (here ./files, which the example makes).
// Usage: UltraLiteSyncExample.exe
using System;
using System.IO;
using System.Threading;
using iAnywhere.Data.UltraLite;

/// <summary>
/// Serves as the progress listener for both Synchronize and DownloadFile; each callback only prints
/// what it is given and returns false every time.
/// </summary>
class Progress : ULSyncProgressListener, ULFileTransferProgressListener
{
	public bool SyncProgressed(ULSyncProgressData data)
	{
		Console.WriteLine("sync: {0} {1} sent {2}/{3}/{4}", data.State, data.TableName, data.SentInserts, data.SentUpdates, data.SentDeletes);
		return false;
	}

	public bool FileTransferProgressed(ULFileTransferProgressData data)
	{
		Console.WriteLine("file: {0} of {1} bytes", data.BytesReceived, data.FileSize);
		return false;
	}
}

static class Program
{
	const string Db = "DBF=sync.udb";

	static void Main()
	{
		// Any ULException from the drop, such as when no file exists yet, is ignored, so
		// CreateDatabase always starts from an empty database.
		try { ULDatabaseManager.DropDatabase(Db); } catch (ULException) { }
		ULDatabaseManager.CreateDatabase(Db, "page_size=4k");
		// Both connections open the same database: conn creates, changes and synchronizes the
		// data, and other is the receiving side for notifications.
		using (var conn = new ULConnection(Db))
		using (var other = new ULConnection(Db))
		{
			conn.Open();
			other.Open();
			// The statements run in order: the publication needs the table to exist, and the
			// UPDATE on id 2 depends on the ids that AUTOINCREMENT gave the two inserts.
			foreach (var sql in new[] { "CREATE TABLE rental (id INTEGER DEFAULT AUTOINCREMENT PRIMARY KEY, tenant VARCHAR(40))",
					"CREATE PUBLICATION rentals (TABLE rental)", "INSERT INTO rental (tenant) VALUES ('Ada')", "INSERT INTO rental (tenant) VALUES ('Grace')",
					"UPDATE rental SET tenant = 'Grace H.' WHERE id = 2" })
				new ULCommand(sql, conn).ExecuteNonQuery();

			// The pending upload count is printed before Synchronize and again after it, so the
			// two numbers show what the upload cleared.
			Console.WriteLine("rows to upload: {0}", conn.CountUploadRows("rentals", 0));
			// UserName and Publications are set on SyncParms before Synchronize reads them, and
			// Publications limits the sync to the rentals publication.
			conn.SyncParms.UserName = "landlord";
			conn.SyncParms.Publications = "rentals";
			conn.Synchronize(new Progress());
			// The download time is not printed; only whether it falls later than midnight today
			// is.
			Console.WriteLine("synced: upload ok {0}, rows to upload now {1}, last download {2}", conn.SyncResult.UploadOK,
				conn.CountUploadRows("rentals", 0), conn.GetLastDownloadTime("rentals") > DateTime.Today);

			// The queue exists before the receiver starts waiting and before SendNotification
			// runs, so the message has a queue to arrive in.
			other.CreateNotificationQueue("clientq", "");
			var receiver = new Thread(() =>
			{
				// GetNotification blocks for up to 5000 ms waiting for a message on the queue.
				string note = other.GetNotification("clientq", 5000);
				Console.WriteLine("notification: {0}, tenant={1}", note, other.GetNotificationParameter("clientq", "tenant"));
			});
			receiver.Start();
			Console.WriteLine("sent to {0} queue(s)", conn.SendNotification("clientq", "rent_paid", "tenant=Ada;amount=700"));
			// Join makes sure the receiver has taken the one message, so the 100 ms
			// GetNotification that follows finds the queue empty and its ULException's NativeError
			// is printed.
			receiver.Join();
			try { other.GetNotification("clientq", 100); }
			catch (ULException e) { Console.WriteLine("empty queue: {0}", e.NativeError); }

			// The user is granted, connects once, and is revoked, so the later Open with the same
			// credentials is the one that throws.
			conn.GrantConnectTo("clerk", "s3cret");
			using (var clerk = new ULConnection(Db + ";UID=clerk;PWD=s3cret")) { clerk.Open(); Console.WriteLine("clerk connected"); }
			conn.RevokeConnectFrom("clerk");
			try { new ULConnection(Db + ";UID=clerk;PWD=s3cret").Open(); }
			catch (ULException e) { Console.WriteLine("revoked clerk: {0}", e.NativeError); }
		}

		Directory.CreateDirectory("files/landlord");
		File.WriteAllText("files/rates.txt", "rates of " + DateTime.Today.ToShortDateString());
		// The variable is set before either transfer runs, and an upload by user landlord ends up
		// under files/landlord, which is why that folder is created and read back.
		Environment.SetEnvironmentVariable("UL_FILE_TRANSFER_ROOT", Path.GetFullPath("files"));
		var transfer = new ULFileTransfer { FileName = "rates.txt", UserName = "landlord", LocalPath = "." };
		Console.WriteLine("downloaded: {0} '{1}'", transfer.DownloadFile(new Progress()), File.ReadAllText("rates.txt"));
		File.WriteAllText("report.txt", "all rents paid");
		// A new ULFileTransfer is built for the upload instead of reusing the one from the
		// download.
		transfer = new ULFileTransfer { FileName = "report.txt", UserName = "landlord", LocalPath = "." };
		Console.WriteLine("uploaded: {0} '{1}'", transfer.UploadFile(), File.ReadAllText("files/landlord/report.txt"));
	}
}
