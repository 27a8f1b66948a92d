/*
 * Tests the factory by passing in the test class itself as logger, settings source and
 * configuration service, so each callback records what the factory did. The fact sends changes to
 * freshly named queues and reads them back, checking each message's label, AppSpecific, priority,
 * lifetime and body type. The theory checks that SQL is logged only when LogEnabled is 1. xUnit
 * creates a new instance for each test case, so fields and events start unset every time.
 */
namespace Tests
{
    using System;
    using System.Collections.Generic;
    using System.Messaging;
    using System.Threading;
    using Infrastructure.Crosscutting.Framework.Configuration;
    using Infrastructure.Crosscutting.Framework.Logging;
    using Infrastructure.Crosscutting.Framework.Models;
    using Infrastructure.Crosscutting.Framework.Utils;
    using Infrastructure.Data.Framework.Factories;
    using Xunit;

    /// <summary>
    /// Runs the factory's two jobs, handing itself in as logger and settings.
    /// </summary>
    public class RuntimeContextFactoryTests : ILogger, IServiceBrokerConfigOptions, IConfigurationService
    {
        /// <summary>
        /// The tests set this object's fields before calling, and the factory reads the same
        /// instance through GetServiceBrokerSettingsItems.
        /// </summary>
        private readonly ServiceBrokerSettingsCollection _settings = new ServiceBrokerSettingsCollection();
        /// <summary>
        /// These events are set when the factory asks for settings and when it logs, so the theory
        /// can wait for those calls.
        /// </summary>
        private readonly ManualResetEventSlim _settingsRead = new ManualResetEventSlim();
        private readonly ManualResetEventSlim _logged = new ManualResetEventSlim();
        private string _log;

        void ILogger.LogInfo(string message, params object[] args)
        {
            _log = string.Format(message, args);
            _logged.Set();
        }

        ServiceBrokerSettingsCollection IServiceBrokerConfigOptions.GetServiceBrokerSettingsItems()
        {
            _settingsRead.Set();
            return _settings;
        }

        [Fact]
        public void ProcessDbContextCommitChangesSendsEachChangeToItsQueue()
        {
            // The "N" format gives 32 hex digits with no hyphens, so each run uses new, empty
            // queues.
            string id = Guid.NewGuid().ToString("N");
            _settings.WorkflowProcessorQueuePath = @".\private$\workflow" + id;
            _settings.AuditLogDispatcherQueuePath = @".\private$\auditlog" + id;
            _settings.AuditTrailDispatcherQueuePath = @".\private$\audittrail" + id;
            _settings.AccountAlertDispatcherQueuePath = @".\private$\alert" + id;
            // This seven must come back as a seven-minute TimeToBeReceived on every message.
            _settings.TimeToBeReceived = 7;

            new RuntimeContextFactory(this, this, this).ProcessDbContextCommitChanges(
                new List<AuditLogBCP> { new AuditLogBCP(), new AuditLogBCP() },
                new List<QueueDTO> { new QueueDTO(), new QueueDTO() },
                new List<QueueDTO> { new QueueDTO(), new QueueDTO() });

            Receive(_settings.WorkflowProcessorQueuePath, MessageCategory.Alert, typeof(QueueDTO), 2);
            // Each audit queue expects one message carrying the whole two-entry list, whereas
            // workflow and account alert items arrive as one message per item.
            Assert.Equal(2, ((List<AuditLogBCP>)Receive(_settings.AuditLogDispatcherQueuePath, MessageCategory.AuditLogDispatcher, typeof(List<AuditLogBCP>), 1)).Count);
            Assert.Equal(2, ((List<AuditLogBCP>)Receive(_settings.AuditTrailDispatcherQueuePath, MessageCategory.AuditTrailDispatcher, typeof(List<AuditLogBCP>), 1)).Count);
            Receive(_settings.AccountAlertDispatcherQueuePath, MessageCategory.AccountAlertDispatcher, typeof(QueueDTO), 2);
        }

        [Theory]
        [InlineData(1, true)]
        [InlineData(0, false)]
        public void LogDbContextSQLLogsOnlyWhenLogEnabledIsOne(int logEnabled, bool logs)
        {
            _settings.LogEnabled = logEnabled;
            new RuntimeContextFactory(this, this, this).LogDbContextSQL("SELECT 1");

            Assert.True(_settingsRead.Wait(10000));
            // The test waits up to 10 seconds when a log is expected. When none is expected, a 500
            // millisecond wait that times out is taken as proof that nothing was logged.
            Assert.Equal(logs, _logged.Wait(logs ? 10000 : 500));
            if (logs)
                Assert.Contains(string.Format("EF Message:{0}SELECT 1{0}", Environment.NewLine), _log);
        }

        //Receives the expected messages and checks each; returns the last body
        private object Receive(string queuePath, MessageCategory category, Type bodyType, int count)
        {
            object body = null;
            using (var queue = new MessageQueue(queuePath) { Formatter = new BinaryMessageFormatter() })
            {
                queue.MessageReadPropertyFilter.SetAll();
                for (int i = 0; i < count; i++)
                {
                    Message msg = queue.Receive(TimeSpan.FromSeconds(10), MessageQueueTransactionType.Single);
                    // For example, AuditLogDispatcher must carry the label
                    // "AuditLogDispatcher^High" and an AppSpecific of 1, its enum value.
                    Assert.Equal(category + "^High", msg.Label);
                    Assert.Equal((int)category, msg.AppSpecific);
                    Assert.Equal(MessagePriority.High, msg.Priority);
                    Assert.Equal(TimeSpan.FromMinutes(_settings.TimeToBeReceived), msg.TimeToBeReceived);
                    body = msg.Body;
                    Assert.IsType(bodyType, body);
                }
            }
            return body;
        }
    }
}
