// Uses the messaging client as an application would, on the store an INI file names: puts a text
// and a (large, compressed, split) binary message to a queue of this store and gets them back,
// browses, reads queue depth, cancels a message to another store, receives through a listener,
// sets a store property, and rolls back a receive with the transactional manager.
// Usage: QAnywhereExample.exe [store.ini | ultralite.ini]
using System;
using System.Collections;
using System.IO;
using System.Threading;
using iAnywhere.Data.UltraLite;
using iAnywhere.QAnywhere.Client;

static class Program
{
	static void Main(string[] args)
	{
		string dir = AppDomain.CurrentDomain.BaseDirectory;
		// The INI file is resolved two folders above the executable's folder; it defaults to
		// store.ini.
		string ini = Path.Combine(dir, "../../" + (args.Length > 0 ? args[0] : "store.ini"));
		// A store is created only for ultralite.ini, and only when qanywhere.udb is absent from
		// the current folder.
		if (ini.EndsWith("ultralite.ini") && !File.Exists("qanywhere.udb"))
			CreateUltraLiteStore("DBF=qanywhere.udb;UID=DBA;PWD=sql", Path.Combine(dir, "../../../../iAnywhere.QAnywhere.Client/sql/ultralite.sql"));
		// Appends the tick count modulo 100000: ticks ending in 1234567 give orders34567, so a
		// rerun normally gets a fresh queue.
		string queue = "orders" + DateTime.Now.Ticks % 100000;

		QAManager mgr = QAManagerFactory.Instance.CreateQAManager(ini);
		// With explicit acknowledgement, a received message stays unacknowledged until Acknowledge
		// is called for it.
		mgr.Open(AcknowledgementMode.EXPLICIT_ACKNOWLEDGEMENT);
		Console.WriteLine("opened the store of {0} ({1})", mgr.GetStringStoreProperty("ias_StoreID"), Path.GetFileName(ini));

		QATextMessage text = mgr.CreateTextMessage();
		text.Text = "two pears";
		text.SetStringProperty("customer", "Ada");
		text.SetIntProperty("amount", 12);
		text.Priority = 6;
		mgr.PutMessage(queue, text);
		QABinaryMessage binary = mgr.CreateBinaryMessage();
		// The fixed seed 7 makes the 200000 bytes identical on every run.
		byte[] bytes = new byte[200000];
		new Random(7).NextBytes(bytes);
		binary.WriteBinary(bytes, 0, bytes.Length);
		binary.SetStringProperty("customer", "Grace");
		binary.SetLongProperty("amount", 90000);
		mgr.PutMessage(queue, binary);
		Console.WriteLine("put a text message and a binary message of {0} bytes to {1}", binary.BodyLength, queue);

		IEnumerator browsed = mgr.BrowseMessagesByQueue(queue);
		while (browsed.MoveNext())
			Console.WriteLine("browsed {0} from {1}", ((QAMessage)browsed.Current).GetStringProperty("customer"), queue);
		Console.WriteLine("queue depth (local): {0}", mgr.GetQueueDepth(queue, QueueDepthFilter.LOCAL));

		// Only the binary message matches (amount 90000 > 1000, where the text message has 12), so
		// it is taken first even though it was put second.
		QABinaryMessage big = (QABinaryMessage)mgr.GetMessageBySelectorNoWait(queue, "customer = 'Grace' and amount > 1000");
		// The buffer is sized from BodyLength so that one ReadBinary call reads the whole body.
		byte[] back = new byte[big.BodyLength];
		big.ReadBinary(back, back.Length);
		// Comparing the Base64 strings is a byte-for-byte equality check of the sent and received
		// bodies.
		Console.WriteLine("got by selector: {0}'s binary message, {1} bytes, same content: {2}, compressed: {3}",
			big.GetStringProperty("customer"), back.Length, Convert.ToBase64String(back) == Convert.ToBase64String(bytes), big.GetBooleanProperty("ias_Compressed"));
		// Only the text message is still on the queue, so it is the one returned.
		QATextMessage got = (QATextMessage)mgr.GetMessageNoWait(queue);
		Console.WriteLine("got by address: \"{0}\" from {1}, amount {2}, priority {3}", got.Text, got.GetStringProperty("customer"), got.GetIntProperty("amount"), got.Priority);
		mgr.Acknowledge(got);
		mgr.Acknowledge(big);
		Console.WriteLine("acknowledged both; waiting 500 ms on the empty queue gives {0}", mgr.GetMessageTimeout(queue, 500) == null ? "nothing" : "a message");

		QATextMessage away = mgr.CreateTextMessage();
		away.Text = "for another store";
		// The backslash address names a queue in another store, so this message is outgoing rather
		// than local.
		mgr.PutMessage("otherstore\\inbox", away);
		Console.WriteLine("outgoing messages: {0}", mgr.GetQueueDepth(QueueDepthFilter.OUTGOING));
		// After the cancel, the message can still be found by its ID, and its ias_Status property
		// shows the change.
		mgr.CancelMessage(away.MessageID);
		IEnumerator cancelled = mgr.BrowseMessagesByID(away.MessageID);
		cancelled.MoveNext();
		Console.WriteLine("cancelled the message to otherstore\\inbox: status {0}, outgoing messages: {1}",
			((QAMessage)cancelled.Current).GetIntProperty("ias_Status"), mgr.GetQueueDepth(QueueDepthFilter.OUTGOING));

		// The listener sets this so that the main thread can wait for the asynchronous delivery.
		ManualResetEvent heard = new ManualResetEvent(false);
		mgr.SetMessageListener(queue + "-events", delegate(QAMessage msg) {
			Console.WriteLine("listener got \"{0}\"", ((QATextMessage)msg).Text);
			mgr.Acknowledge(msg);
			heard.Set();
		});
		// The listener receives only between Start and Stop. Stop comes after the listener signals
		// or after the 10 s wait ends.
		mgr.Start();
		QATextMessage evt = mgr.CreateTextMessage();
		evt.Text = "shipped";
		mgr.PutMessage(queue + "-events", evt);
		Console.WriteLine("listener {0}", heard.WaitOne(10000) ? "done" : "timed out");
		mgr.Stop();

		mgr.SetStringStoreProperty("region", "north");
		Console.WriteLine("store property region = {0}", mgr.GetStringStoreProperty("region"));
		mgr.Close();

		// Opened only after mgr is closed, on the same INI file.
		QATransactionalManager tx = QAManagerFactory.Instance.CreateQATransactionalManager(ini);
		tx.Open();
		QATextMessage order = tx.CreateTextMessage();
		order.Text = "one plum";
		tx.PutMessage(queue, order);
		// The put becomes visible to the following receive only after Commit.
		tx.Commit();
		Console.WriteLine("transactional: got \"{0}\", rolled back", ((QATextMessage)tx.GetMessageNoWait(queue)).Text);
		// Rollback undoes the receive, so the next GetMessageNoWait returns the same message with
		// Redelivered set.
		tx.Rollback();
		QATextMessage again = (QATextMessage)tx.GetMessageNoWait(queue);
		Console.WriteLine("transactional: got \"{0}\" again, redelivered: {1}", again.Text, again.Redelivered);
		// This Commit makes the second receive final.
		tx.Commit();
		tx.Close();
	}

	// What the store's agent does for a new embedded store: the database and its tables and rows.
	static void CreateUltraLiteStore(string connection, string script)
	{
		ULDatabaseManager.CreateDatabase(connection, "case=ignore");
		using (ULConnection conn = new ULConnection(connection))
		{
			conn.Open();
			// Drops lines that start with --, joins the rest and splits on ; into statements.
			// Blank pieces, such as the one after the last ;, are skipped.
			string[] lines = Array.FindAll(File.ReadAllLines(script), line => !line.StartsWith("--"));
			foreach (string sql in string.Join("\n", lines).Split(';'))
				if (sql.Trim().Length > 0) new ULCommand(sql, conn).ExecuteNonQuery();
		}
	}
}
