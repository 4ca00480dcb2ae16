using System;
using System.Collections;
using System.Globalization;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Threading;
using System.Web;
using System.Web.Configuration;
using System.Web.Management;
using iAnywhere.Data.SQLAnywhere;

namespace iAnywhere.Web.Security {
    /// <summary>
    /// Provides an ASP.NET Web event provider for storing health monitoring
    /// data in a SQL Anywhere database.
    /// </summary>
    public class SAWebEventProvider : BufferedWebEventProvider {

        /// <summary>
        /// Sentinel meaning no limit on the length of event details; configured by setting
        /// maxEventDetailsLength to "Infinite".
        /// </summary>
        private const int NO_LIMIT = -1;

        private const string INSERT_EVENT_PROCEDURE = "aspnet_WebEvent_LogEvent";

        private int _schemaVersionCheck;

        private SAConnect sa;

        /// <summary>
        /// Updated with Interlocked because buffered flushes can write at the same time as Shutdown
        /// reads the count.
        /// </summary>
        private int connectionCount;     // Number of current active database connections from this provider.
        private int maxEventDetailsLength = NO_LIMIT;
        /// <summary>
        /// While UtcNow is before this time, writes are skipped and their events lost; it is set
        /// after a failed write.
        /// </summary>
        private DateTime retryDate = DateTime.MinValue;


        //
        // System.Configuration.Providers.ProviderBase methods.
        //

        /// <summary>
        /// Initializes the provider.
        /// </summary>
        /// <param name="name">Name of the provider instance.</param>
        /// <param name="config">Initialization parameters from the configuration file.</param>
        public override void Initialize (string name, NameValueCollection config) {

            // Initialization of SA-specific attributes, e.g. -'connectionString'.
            try {
                SAProviderUtils.InitValidate (ref name, ref config, "SAWebEventProvider", "SQL Anywhere Web Event (Health Monitoring) Provider");
                SAProviderUtils.InitConnection (config, out sa);

                string attValue = config["maxEventDetailsLength"];
                if (!String.IsNullOrEmpty (attValue)) {
                    // "Infinite" is matched regardless of case; any other value must be a positive
                    // integer.
                    if (attValue.Equals ("Infinite", StringComparison.InvariantCultureIgnoreCase))
                        maxEventDetailsLength = NO_LIMIT;
                    else {
                        SAProviderUtils.GetPositiveAttribute (config, "maxEventDetailsLength", ref maxEventDetailsLength);
                    }
                }
                // Removed before base.Initialize so that neither the base class nor the
                // unknown-attribute check sees it.
                config.Remove ("maxEventDetailsLength");

                // Call the base class's Initialize method.
                base.Initialize (name, config);
            }
            catch (Exception ex) {
                // Wraps any setup failure in a ProviderException, keeping the original exception
                // as the inner exception.
                throw new ProviderException ("SAWebEventProvider error: " + ex.Message, ex);
            }

            SAProviderUtils.EnsureNoUnrecognizedAttributes (config);
            SAConnect.CheckSchemaVersion (this, sa, ref _schemaVersionCheck, "Health Monitoring");
        }

        //
        // System.Web.Management.BufferedWebEventProvider interface and overrides.
        //

        /// <summary>
        ///  Writes buffered events to the database.
        /// </summary>
        /// <param name="flushInfo">Input collection of events and logging information.</param>
        public override void ProcessEventFlush (WebEventBufferFlushInfo flushInfo) {
            // The discarded count and the last notification time are passed along so the write can
            // record a summary row for events the buffer dropped.
            WriteToDatabase (flushInfo.Events, flushInfo.EventsDiscardedSinceLastNotification, flushInfo.LastNotificationUtc);
        }

        /// <summary>
        /// Adds and event to the event buffer (buffering enabled) or immediately
        /// writes one event to the database (buffering disabled).
        /// </summary>
        /// <param name="eventRaised">Event arguments of event being processed.</param>
        public override void ProcessEvent (WebBaseEvent eventRaised) {
            if (UseBuffering) {
                // The base class buffers the event and hands it back later through
                // ProcessEventFlush.
                base.ProcessEvent (eventRaised);
            }
            else {
                WebBaseEvent[] events = new WebBaseEvent[1];
                events[0] = eventRaised;
                // The discarded count is 0 here, so no summary row is written for unbuffered
                // events.
                WriteToDatabase (events, 0, DateTime.MinValue);
            }
        }

        public override void Shutdown() {

            try {
                // Flush runs in a try so that base.Shutdown still runs if it throws.
                Flush ();
            } finally {
                base.Shutdown ();
            }

            if (connectionCount > 0) {
                // Wait for events to be recorded before shutting down the buffer provider.
                // The SACommand timeout is used as the primary indicator of how long writes
                // might need and additional 15 seconds are added to that to compensate for
                // network session delays.
                int delay = sa.CommandTimeout + 15;

                while (connectionCount > 0 && delay > 0) {
                    --delay;
                    System.Threading.Thread.Sleep (1000);
                }
            }
        }

        /// <summary>
        /// Function that is called after all available events in the collection
        /// are written to the database. Derived classes may override this method
        /// to clean up the event collection, e.g. delete any event file if
        /// log to file was provided.
        /// </summary>
        /// <param name="events">Read only collection of WebBaseEvents last written.</param>
        protected virtual void EventProcessingComplete (ICollection events)
        {
            // Derived classes may override this method.
        }

        /// <summary>
        /// Writes buffered events to the database.
        /// </summary>
        /// <param name="events">Input collection of WebBaseEvents to process.</param>
        /// <param name="eventsDiscardedByBuffer">Number of events lost since last flush.</param>
        /// <param name="lastNotificationUtc">UTC time of last event processed.</param>
        private void WriteToDatabase (ICollection events, int eventsDiscardedByBuffer, DateTime lastNotificationUtc)
        {
            // Back-off window: the events passed in are neither written nor retried later.
            if (retryDate > DateTime.UtcNow) {
                return;
            }

            // Order must match the index order in FillParameters, which fills these parameters by
            // position.
            SAParameter[] param = new SAParameter[15] {
                sa.NewParameter ("@EventId", SADbType.Char),
                sa.NewParameter ("@EventTimeUtc", SADbType.DateTime),
                sa.NewParameter ("@EventTime", SADbType.DateTime),
                sa.NewParameter ("@EventType", SADbType.NVarChar),
                sa.NewParameter ("@EventSequence", SADbType.Decimal),
                sa.NewParameter ("@EventOccurrence", SADbType.Decimal),
                sa.NewParameter ("@EventCode", SADbType.Integer),
                sa.NewParameter ("@EventDetailCode", SADbType.Integer),
                sa.NewParameter ("@Message", SADbType.NVarChar, null),
                sa.NewParameter ("@ApplicationPath", SADbType.NVarChar, null),
                sa.NewParameter ("@ApplicationVirtualPath", SADbType.NVarChar, null),
                sa.NewParameter ("@MachineName", SADbType.NVarChar),
                sa.NewParameter ("@RequestUrl", SADbType.NVarChar, null),
                sa.NewParameter ("@ExceptionType", SADbType.NVarChar, null),
                sa.NewParameter ("@Details", SADbType.LongNVarchar, null)
                };

            try {
                try {
                    // Counted before any database work so that Shutdown waits for this write.
                    Interlocked.Increment (ref connectionCount);

                    // The summary row is written before the batch, so it comes ahead of the events
                    // that followed the dropped ones.
                    if (eventsDiscardedByBuffer != 0) {
                        // Emit 'discarded event' message.
                        WebBaseEvent evt = new EventsDiscardedEvent(
                            string.Format (
                                "{0} events were discarded since last notification was made at {1} because the event buffer capacity was exceeded.",
                                eventsDiscardedByBuffer.ToString (CultureInfo.InstalledUICulture),
                                lastNotificationUtc.ToString ("r", CultureInfo.InstalledUICulture)),
                            null,
                            WebEventCodes.WebEventProviderInformation,
                            WebEventCodes.SqlProviderEventsDropped);
                        FillParameters(param, evt);
                        sa.CallStoredProcedure (INSERT_EVENT_PROCEDURE, param);
                    }

                    foreach (WebBaseEvent evt in events) {
                        FillParameters (param, evt);
                        sa.CallStoredProcedure (INSERT_EVENT_PROCEDURE, param);
                    }
                }
                catch {
                    // A failure blocks writes for one command timeout; events already inserted in
                    // this call are not undone.
                    retryDate = DateTime.UtcNow.AddSeconds (sa.CommandTimeout);
                    throw;
                }
            } finally {
                Interlocked.Decrement (ref connectionCount);
            }

            // Using a try/catch ensures that a failed 'cleanup'
            // doesn't cause a valid health event to be
            // discarded.

            try {
                // Called only when every insert succeeded, because a failed write rethrows before
                // reaching this point.
                EventProcessingComplete (events);
            }
            catch {
                // Ignore event cleanup failures.
            }
        }

        /// <summary>
        /// Inserts parameter values into event insert command.
        /// </summary>
        /// <param name="param">SAParameters to fill.</param>
        /// <param name="eventRaised">Event arguments of event being processed.</param>
        private void FillParameters (SAParameter[] param, WebBaseEvent eventRaised)
        {
            int i = 0;
            // Format "N" gives 32 hex digits with no hyphens.
            param[i++].Value = eventRaised.EventID.ToString ("N", CultureInfo.InstalledUICulture);
            param[i++].Value = eventRaised.EventTimeUtc;
            param[i++].Value = eventRaised.EventTime;
            param[i++].Value = eventRaised.GetType().ToString();
            param[i++].Value = eventRaised.EventSequence;
            param[i++].Value = eventRaised.EventOccurrence;
            param[i++].Value = eventRaised.EventCode;
            param[i++].Value = eventRaised.EventDetailCode;
            param[i++].Value = NullableValue(eventRaised.Message);
            param[i++].Value = NullableValue(WebBaseEvent.ApplicationInformation.ApplicationPath);
            param[i++].Value = NullableValue(WebBaseEvent.ApplicationInformation.ApplicationVirtualPath);
            param[i++].Value = WebBaseEvent.ApplicationInformation.MachineName;

            WebRequestInformation request = null;
            // Only these event types carry request data; for all others the URL is stored as NULL.
            if (eventRaised is WebRequestEvent) request = ((WebRequestEvent)eventRaised).RequestInformation;
            else if (eventRaised is WebRequestErrorEvent) request = ((WebRequestErrorEvent)eventRaised).RequestInformation;
            else if (eventRaised is WebErrorEvent) request = ((WebErrorEvent)eventRaised).RequestInformation;
            else if (eventRaised is WebAuditEvent) request = ((WebAuditEvent)eventRaised).RequestInformation;

            param[i++].Value = (request == null) ? DBNull.Value : NullableValue (request.RequestUrl);
            
            Exception ex = null;
            if (eventRaised is WebBaseErrorEvent) ex = ((WebBaseErrorEvent)eventRaised).ErrorException;
            param[i++].Value = (ex == null) ? DBNull.Value : (object)ex.GetType().ToString ();

            string eventDetails = eventRaised.ToString();
            // For example, a limit of 100 stores only the first 100 characters of a 250-character
            // detail text.
            if (maxEventDetailsLength != NO_LIMIT && eventDetails.Length > maxEventDetailsLength) {
                eventDetails = eventDetails.Substring (0, maxEventDetailsLength);
            }
            param[i++].Value = eventDetails;
        }

        /// <summary>Convert null values to DBNull values.</summary>
        private object NullableValue (object value) {
            return value != null ? value : DBNull.Value;
        }

        /// <summary>Derived class for synthesized EventsDiscarded event.</summary>
        private class EventsDiscardedEvent : WebBaseEvent {
            /// <summary>
            /// Initializes an instance of the WebBaseEvent class.
            /// </summary>
            /// <param name="message">Description of error event.</param>
            /// <param name="eventSource">Source of event.</param>
            /// <param name="eventCode">Event code.</param>
            /// <param name="eventDetailCode">Event detail code.</param>
            public EventsDiscardedEvent (string message, object eventSource,
                int eventCode, int eventDetailCode)
                : base (message, eventSource, eventCode, eventDetailCode) {
            }
        }
    }
}
