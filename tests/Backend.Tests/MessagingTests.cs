/*
 * Tests the messaging managers on both kinds of store. Store builds the property table for the
 * shared default store or for a new embedded database, and Open opens a manager from it with
 * explicit acknowledgement. Each test puts to its own queue, so messages from other tests in the
 * shared store are not picked up. The tests cover put, get, browse, selectors, acknowledgement,
 * recovery, cancellation, listeners, store properties, transactions and the error codes returned
 * for bad settings or a bad manager state.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using iAnywhere.Data.UltraLite;
using iAnywhere.QAnywhere.Client;
using iAnywhere.QAnywhere.ClientImpl;
using Xunit;

namespace Backend.Tests
{
	// 008's managers on both store types: the default one (PostgreSQL, where .ci/database.sh loads
	// sql/store.sql) and the embedded one (a new database made from sql/ultralite.sql).
	public class MessagingTests
	{
		// Each test has queues of its own in the shared default store.
		readonly string queue = "q" + Guid.NewGuid().ToString("N").Substring(0, 12);

		/// <summary>
		/// Every store gets RECEIVER_INTERVAL 500. The "sqlanywhere" type connects to the shared
		/// database, and any other type creates a fresh embedded database file in a new folder and
		/// runs the schema script against it.
		/// </summary>
		static Hashtable Store(string type)
		{
			var props = new Hashtable { { "RECEIVER_INTERVAL", "500" } };
			if (type == "sqlanywhere")
				props["CONNECT_PARAMS"] = TestEnvironment.ConnectionString;
			else
			{
				string cs = "DBF=" + Path.Combine(TestEnvironment.NewFolder(), "qa.udb");
				ULDatabaseManager.CreateDatabase(cs, "case=ignore");
				using (var conn = new ULConnection(cs))
				{
					conn.Open();
					// The script is located by a path relative to the test binaries' folder, four
					// levels up.
					string script = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../iAnywhere.QAnywhere.Client/sql/ultralite.sql");
					// Only lines that start with "--" are dropped; the remaining text is split on
					// ';'. Pieces that are blank after trimming, such as the one after the final
					// ';', are skipped.
					string[] lines = Array.FindAll(File.ReadAllLines(script), line => !line.StartsWith("--"));
					foreach (string sql in string.Join("\n", lines).Split(';'))
						if (sql.Trim().Length > 0) new ULCommand(sql, conn).ExecuteNonQuery();
				}
				props["DATABASE_TYPE"] = "ultralite";
				props["CONNECT_PARAMS"] = cs;
			}
			return props;
		}

		static QAManager Open(Hashtable props)
		{
			QAManager mgr = QAManagerFactory.Instance.CreateQAManager(props);
			mgr.Open(AcknowledgementMode.EXPLICIT_ACKNOWLEDGEMENT);
			return mgr;
		}

		static QATextMessage Text(QAManagerBase mgr, string text, string customer)
		{
			QATextMessage msg = mgr.CreateTextMessage();
			msg.Text = text;
			msg.SetStringProperty("customer", customer);
			return msg;
		}

		/// <summary>
		/// Returns the ErrorCode of the QAException the action throws, or of any subclass of it;
		/// the test fails if nothing is thrown.
		/// </summary>
		static int ErrorOf(Action action) => Assert.ThrowsAny<QAException>(action).ErrorCode;

		[Theory]
		[InlineData("sqlanywhere")]
		[InlineData("ultralite")]
		public void ManagerFromIniFilePutsGetsAndAcknowledges(string type)
		{
			// The ini file holds a comment line, then a COMPRESSION_LEVEL value whose two lines
			// end in backslashes and are followed by a blank line, then the store's own settings
			// as key=value lines.
			string ini = Path.Combine(TestEnvironment.NewFolder(), "qa.ini");
			// A value's last line may end in a continuation before a blank line.
			var lines = new ArrayList { "# a store", "COMPRESSION_LEVEL=\\", "0\\", "" };
			foreach (DictionaryEntry e in Store(type)) lines.Add(e.Key + "=" + e.Value);
			File.WriteAllLines(ini, (string[])lines.ToArray(typeof(string)));
			QAManager mgr = QAManagerFactory.Instance.CreateQAManager(ini);
			mgr.Open(AcknowledgementMode.EXPLICIT_ACKNOWLEDGEMENT);
			QATextMessage put = Text(mgr, "two pears", "Ada");
			put.SetIntProperty("amount", 12);
			// A byte keeps its bits: the wider getters read it signed, as SetProperty stores it.
			put.SetByteProperty("size", 200);
			// 200 does not fit in a signed byte, so the int getter sees 200 − 256 = −56, while the
			// byte getter returns 200.
			Assert.Equal((200, -56), (put.GetByteProperty("size"), put.GetIntProperty("size")));
			put.Priority = 7;
			mgr.PutMessage(queue, put);

			var got = (QATextMessage)mgr.GetMessageNoWait(queue);
			Assert.Equal(put.MessageID, got.MessageID);
			Assert.Equal(("two pears", "Ada", 12, 7), (got.Text, got.GetStringProperty("customer"), got.GetIntProperty("amount"), got.Priority));
			// A message read back carries the store's id: its address becomes "backend\queue", and
			// ias_Originator is "backend".
			Assert.Equal("backend\\" + queue, got.Address);
			Assert.Equal("backend", got.GetStringProperty("ias_Originator"));
			Assert.Equal(200, got.GetByteProperty("size"));
			mgr.Acknowledge(got);
			Assert.Null(mgr.GetMessageNoWait(queue));

			mgr.PutMessage(queue, Text(mgr, "", "Ada"));
			var empty = (QATextMessage)mgr.GetMessageNoWait(queue);
			// When the text is empty, ReadText returns -1.
			Assert.Equal(-1, empty.ReadText(new System.Text.StringBuilder(16)));
			mgr.Close();
		}

		[Theory]
		[InlineData("sqlanywhere")]
		[InlineData("ultralite")]
		public void LargeBinaryMessageIsCompressedSplitAndReassembled(string type)
		{
			Hashtable props = Store(type);
			props["COMPRESSION_LEVEL"] = "9";
			QAManager mgr = Open(props);
			byte[] body = new byte[200000];
			new Random(3).NextBytes(body);
			QABinaryMessage put = mgr.CreateBinaryMessage();
			// A null string is written, and ReadString returns it as "".
			put.WriteString(null);
			put.WriteInt(42);
			put.WriteBinary(body, 0, body.Length);
			put.SetStringProperty("customer", queue);
			mgr.PutMessage(queue, put);

			// Its hidden parts are not browsed, also where the selector has an "or".
			IEnumerator browsed = mgr.BrowseMessagesBySelector("customer = '" + queue + "' or customer = 'Linus'");
			// The browse must return exactly one message, the whole one, even though the put
			// created extra parts.
			Assert.True(browsed.MoveNext());
			Assert.Equal(put.MessageID, ((QAMessage)browsed.Current).MessageID);
			Assert.False(browsed.MoveNext());

			var got = (QABinaryMessage)mgr.GetMessageNoWait(queue);
			Assert.Equal("", got.ReadString());
			Assert.Equal(42, got.ReadInt());
			byte[] back = new byte[body.Length];
			Assert.Equal(body.Length, got.ReadBinary(back, back.Length));
			Assert.Equal(body, back);
			Assert.True(got.GetBooleanProperty("ias_Compressed"));
			// ias_MaxUploadSize is 65536: the compressed body went in four parts.
			Assert.Equal(4, got.GetStringProperty("ias_MessagePartIds").Split('|').Length);
			mgr.Acknowledge(got);
			// After acknowledgement, the local depth is zero, so no leftover parts stay queued.
			Assert.Equal(0, mgr.GetQueueDepth(queue, QueueDepthFilter.LOCAL));
			mgr.Close();
		}

		[Theory]
		[InlineData("sqlanywhere")]
		[InlineData("ultralite")]
		public void SelectorPicksTheMatchingMessage(string type)
		{
			QAManager mgr = Open(Store(type));
			mgr.PutMessage(queue, Text(mgr, "first", "Ada"));
			QATextMessage grace = Text(mgr, "second", queue);
			grace.SetIntProperty("amount", 7);
			mgr.PutMessage(queue, grace);

			// When no message matches, the no-wait get returns null.
			Assert.Null(mgr.GetMessageBySelectorNoWait(queue, "customer = 'Linus'"));
			// Each selector checks a different form: a decimal compared with an int, arithmetic,
			// and an in-list. The customer clause keeps the browse, which searches every queue,
			// limited to this test's message.
			foreach (string selector in new[] { "amount > 6.5", "amount * 2 > 10", "amount in (7, 11)" })
			{
				IEnumerator browsed = mgr.BrowseMessagesBySelector("customer = '" + queue + "' and " + selector);
				Assert.True(browsed.MoveNext(), selector);
				Assert.Equal(grace.MessageID, ((QAMessage)browsed.Current).MessageID);
				Assert.False(browsed.MoveNext());
			}
			// 7 is not greater than 7, and the first message has no amount, so no message matches.
			Assert.Null(mgr.GetMessageBySelectorNoWait(queue, "amount > 7"));
			// "first" has no amount: a comparison with it is unknown.
			var got = (QATextMessage)mgr.GetMessageBySelectorNoWait(queue, "amount = 7");
			Assert.Equal("second", got.Text);
			mgr.Close();
		}

		[Fact]
		public void GetWithTimeoutWaitsOnAnEmptyQueue()
		{
			QAManager mgr = Open(Store("sqlanywhere"));
			var started = DateTime.Now;
			Assert.Null(mgr.GetMessageTimeout(queue, 400));
			// A 400 ms timeout is checked against a 350 ms lower bound, which leaves room for
			// clock granularity.
			Assert.True(DateTime.Now - started >= TimeSpan.FromMilliseconds(350));
			mgr.Close();
		}

		[Fact]
		public void BrowsingAndQueueDepthLeaveMessagesQueued()
		{
			QAManager mgr = Open(Store("sqlanywhere"));
			mgr.PutMessage(queue, Text(mgr, "one", "Ada"));
			mgr.PutMessage(queue, Text(mgr, "two", "Grace"));

			IEnumerator browsed = mgr.BrowseMessagesByQueue(queue);
			Assert.True(browsed.MoveNext());
			var first = (QATextMessage)browsed.Current;
			Assert.True(browsed.MoveNext());
			Assert.False(browsed.MoveNext());
			// A browsed message cannot be acknowledged; the attempt fails with ACK_MSG, and both
			// messages stay queued.
			Assert.Equal((int)ErrorCodes.ACK_MSG, ErrorOf(() => mgr.Acknowledge(first)));
			Assert.Equal(2, mgr.GetQueueDepth(queue, QueueDepthFilter.LOCAL));
			// Messages put to this store's own queue are counted as LOCAL but not as INCOMING.
			Assert.Equal(0, mgr.GetQueueDepth(queue, QueueDepthFilter.INCOMING));
			Assert.Equal("one", ((QATextMessage)mgr.GetMessageNoWait(queue)).Text);
			mgr.Close();
		}

		[Fact]
		public void RecoverRedeliversWhatWasNotAcknowledged()
		{
			QAManager mgr = Open(Store("sqlanywhere"));
			mgr.PutMessage(queue, Text(mgr, "one", "Ada"));
			mgr.PutMessage(queue, Text(mgr, "two", "Ada"));
			QAMessage one = mgr.GetMessageNoWait(queue);
			QAMessage two = mgr.GetMessageNoWait(queue);
			Assert.False(two.Redelivered);
			// Only the first message is acknowledged. Recover then hands back the second one with
			// Redelivered set, and AcknowledgeAll clears the queue.
			mgr.AcknowledgeUntil(one);
			mgr.Recover();

			var again = (QATextMessage)mgr.GetMessageNoWait(queue);
			Assert.Equal(("two", true), (again.Text, again.Redelivered));
			mgr.AcknowledgeAll();
			Assert.Null(mgr.GetMessageNoWait(queue));
			mgr.Close();
		}

		[Fact]
		public void CancelsAPendingMessageButNotAReceivedOne()
		{
			QAManager mgr = Open(Store("sqlanywhere"));
			QATextMessage away = Text(mgr, "for another store", "Ada");
			// The store prefix in the address makes the message outgoing, so it counts in OUTGOING
			// depth until it is cancelled. After cancellation it can still be browsed by its ID,
			// with ias_Status 40.
			mgr.PutMessage("otherstore\\" + queue, away);
			Assert.Equal(1, mgr.GetQueueDepth("otherstore\\" + queue, QueueDepthFilter.OUTGOING));
			mgr.CancelMessage(away.MessageID);
			Assert.Equal(0, mgr.GetQueueDepth("otherstore\\" + queue, QueueDepthFilter.OUTGOING));
			IEnumerator cancelled = mgr.BrowseMessagesByID(away.MessageID);
			Assert.True(cancelled.MoveNext());
			Assert.Equal(40, ((QAMessage)cancelled.Current).GetIntProperty("ias_Status"));

			mgr.PutMessage(queue, Text(mgr, "here", "Ada"));
			QAMessage got = mgr.GetMessageNoWait(queue);
			// A message that has already been received cannot be cancelled; the attempt fails with
			// CANCEL_SENT.
			Assert.Equal((int)ErrorCodes.CANCEL_SENT, ErrorOf(() => mgr.CancelMessage(got.MessageID)));
			mgr.Close();
		}

		[Theory]
		[InlineData("sqlanywhere")]
		[InlineData("ultralite")]
		public void ListenerReceivesWhatIsPut(string type)
		{
			QAManager mgr = Open(Store(type));
			var heard = new ManualResetEvent(false);
			string text = null;
			// The listener runs only after Start. It acknowledges the message and signals the
			// event, and the test waits for that signal for at most 10 seconds.
			mgr.SetMessageListener(queue, msg => { text = ((QATextMessage)msg).Text; mgr.Acknowledge(msg); heard.Set(); });
			mgr.Start();
			mgr.PutMessage(queue, Text(mgr, "shipped", "Ada"));
			Assert.True(heard.WaitOne(10000));
			Assert.Equal("shipped", text);
			mgr.Stop();
			mgr.Close();
		}

		[Theory]
		[InlineData("sqlanywhere")]
		[InlineData("ultralite")]
		public void StorePropertiesAreKeptAndReservedNamesRefused(string type)
		{
			QAManager mgr = Open(Store(type));
			// The property names come from the queue name so they do not clash with other tests in
			// the shared store. The name ias_StoreID is refused with SET_PROP.
			mgr.SetStringStoreProperty(queue, "north");
			mgr.SetIntStoreProperty(queue + "n", 5);
			Assert.Equal("north", mgr.GetStringStoreProperty(queue));
			Assert.Equal(5, mgr.GetIntStoreProperty(queue + "n"));
			var names = new System.Collections.Generic.List<object>();
			for (IEnumerator e = mgr.GetStorePropertyNames(); e.MoveNext(); ) names.Add(e.Current);
			Assert.Contains((object)queue, names);
			Assert.Equal((int)ErrorCodes.SET_PROP, ErrorOf(() => mgr.SetStringStoreProperty("ias_StoreID", "mine")));
			mgr.Close();
		}

		[Fact]
		public void TransactionalRollbackGivesTheMessageBack()
		{
			// A put becomes visible only after Commit. A get that is rolled back returns the
			// message with Redelivered set, and committing the second get removes it.
			QATransactionalManager tx = QAManagerFactory.Instance.CreateQATransactionalManager(Store("sqlanywhere"));
			tx.Open();
			tx.PutMessage(queue, Text(tx, "one plum", "Ada"));
			tx.Commit();
			Assert.Equal("one plum", ((QATextMessage)tx.GetMessageNoWait(queue)).Text);
			tx.Rollback();
			QAMessage again = tx.GetMessageNoWait(queue);
			Assert.True(again.Redelivered);
			tx.Commit();
			Assert.Null(tx.GetMessageNoWait(queue));
			tx.Close();
		}

		[Fact]
		public void SelectorsParseToSqlOrFail()
		{
			// The test expects a user property to become an ml_qa_get_prop call on the message id,
			// and ias_Priority to map to the Priority column.
			string sa = ExpressionUnparser.GetUnparser(StoreTypes.SQL_ANYWHERE).RuleToSql("customer = 'Ada' and (ias_Priority between 1 and 5 or amount > 2.5) and note is null");
			Assert.Contains("ml_qa_get_prop( mv.msgid, 'customer' )", sa);
			Assert.Contains("(Priority BETWEEN 1 AND 5 OR ", sa);
			// On the embedded store, the test expects ias_Status to map to dr.status.
			string ul = ExpressionUnparser.GetUnparser(StoreTypes.ULTRALITE).RuleToSql("ias_Status not in (1, 10) or customer like 'A%'");
			Assert.Contains("dr.status", ul);
			Assert.Contains("LIKE 'A%'", ul);
			// Incomplete or unbalanced selectors throw ParserException, and through a manager the
			// same input gives SELECTOR_SYN.
			foreach (string bad in new[] { "amount >", "customer = 'Ada", "(amount = 1", "amount = = 2" })
				Assert.ThrowsAny<ParserException>(() => ExpressionUnparser.GetUnparser(StoreTypes.SQL_ANYWHERE).RuleToSql(bad));

			QAManager mgr = Open(Store("sqlanywhere"));
			Assert.Equal((int)ErrorCodes.SELECTOR_SYN, ErrorOf(() => mgr.GetMessageBySelectorNoWait(queue, "amount >")));
			mgr.Close();
		}

		[Fact]
		public void ManagersCheckTheirSettingsAndState()
		{
			string dir = TestEnvironment.NewFolder();
			// A missing ini file gives error 1002, and a file with a section header gives error
			// 1010.
			Assert.Equal(1002, ErrorOf(() => QAManagerFactory.Instance.CreateQAManager(Path.Combine(dir, "missing.ini"))));
			File.WriteAllLines(Path.Combine(dir, "section.ini"), new[] { "[store]", "LOG_LEVEL=1" });
			Assert.Equal(1010, ErrorOf(() => QAManagerFactory.Instance.CreateQAManager(Path.Combine(dir, "section.ini"))));
			QAManager mgr = QAManagerFactory.Instance.CreateQAManager(Store("sqlanywhere"));
			Assert.Equal((int)ErrorCodes.BAD_PROP, ErrorOf(() => mgr.SetProperty("COLOR", "red")));
			Assert.Equal((int)ErrorCodes.NOT_OPEN, ErrorOf(() => mgr.GetMessageNoWait(queue)));
			// A QAManager refuses TRANSACTIONAL mode. The test also expects Open to fail with INIT
			// while LOG_LEVEL is 9 and to succeed once it is set back to 0.
			Assert.Equal((int)ErrorCodes.INIT, ErrorOf(() => mgr.Open(AcknowledgementMode.TRANSACTIONAL)));
			mgr.SetProperty("LOG_LEVEL", "9");
			Assert.Equal((int)ErrorCodes.INIT, ErrorOf(() => mgr.Open(AcknowledgementMode.EXPLICIT_ACKNOWLEDGEMENT)));
			mgr.SetProperty("LOG_LEVEL", "0");
			mgr.Open(AcknowledgementMode.IMPLICIT_ACKNOWLEDGEMENT);
			Assert.Equal((int)ErrorCodes.ALREADY_OPEN, ErrorOf(() => mgr.Open(AcknowledgementMode.IMPLICIT_ACKNOWLEDGEMENT)));
			// An empty destination address gives NO_DEST.
			Assert.Equal((int)ErrorCodes.NO_DEST, ErrorOf(() => mgr.PutMessage("", mgr.CreateTextMessage())));
			mgr.Close();
		}
	}
}
