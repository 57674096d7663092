/*
 * Drives the three integration clients against the shared service host. The stateless operations
 * client takes connect info on every call, while the MSAx and NetSuite clients sign in once per
 * session. Each test opens its client through Opened, so a connect that stalls is aborted and
 * tried again. Each test also uses a new header, so line items saved by other tests never appear
 * in its lists.
 */
using System.Linq;
using System.ServiceModel;
using Renlerio.MPC.Common.Integration.MSAx.Service.DataContracts;
using Renlerio.MPC.Common.Integration.NetSuite.Service.DataContracts;
using Renlerio.Services.WebConfigurator.Contracts;
using Xunit;
using static Renlerio.Services.WebConfigurator.Contracts.Tests.ServiceFixture;

namespace Renlerio.Services.WebConfigurator.Contracts.Tests
{
    /// <summary>
    /// The class joins the service collection, so xUnit gives it the one ServiceFixture shared with
    /// the other service test classes and runs those classes one after another.
    /// </summary>
    [Collection("service")]
    public class IntegrationClientTests
    {
        private readonly ServiceFixture service;

        public IntegrationClientTests(ServiceFixture service)
        {
            this.service = service;
        }

        [Fact]
        public void StatelessOperationsSaveEachCallAtOnce()
        {
            using (WebConfigOperationSvcClient client = Opened(() => WebConfigOperationSvcClient.Create(service.Endpoint("Operations"), new NetTcpBinding(SecurityMode.None))))
            {
                var connectInfo = new ClientConnectInfo { AuthUserName = "tester" };
                ConfigHeader header = NewHeader();
                // Every stateless call carries its own connect info and header, and each call is
                // expected to be saved at once. The create with BLACK frame and FIXED arms gives
                // the line item id that every later call names.
                int lineItemId = client.CreateConfiguration(connectInfo, new NewModelConfigParameters(header, "CHAIR", "TASK")
                {
                    Changes = new ConfigChange[] { SelectionChange.Add("BLACK", "FRAME"), SelectionChange.Add("FIXED", "ARMS") },
                }).LineItemId;

                // Adding MESH cover to the same line item is expected to leave it with no errors.
                UpdateConfigurationResult updated = client.UpdateConfiguration(connectInfo, new UpdateConfigParameters(SelectionChange.Add("MESH", "COVER")) { Header = header }, lineItemId);
                Assert.Equal(lineItemId, updated.Configuration.Id);
                Assert.False(updated.Configuration.HasErrors);

                // An unknown model, SOFA, fails with InvalidArgument. Replacing with EXEC
                // succeeds, but the replaced configuration has errors again.
                var unknown = client.ReplaceSeriesModel(connectInfo, new ReplaceSeriesModelParameters(header, lineItemId, "CHAIR", "SOFA"));
                Assert.Equal(ConfigurationFailureCode.InvalidArgument, unknown.FailureCode);
                ReplaceSeriesModelResult replaced = client.ReplaceSeriesModel(connectInfo, new ReplaceSeriesModelParameters(header, lineItemId, "CHAIR", "EXEC"));
                Assert.Equal("EXEC", replaced.SessionContext.ModelId);
                Assert.True(replaced.Configuration.HasErrors);

                // After the replace, the saved XML is expected to be in draft and to keep BLACK,
                // while FIXED and MESH are gone.
                ConfigurationMetadata metadata = client.GetMetadata(connectInfo, header);
                Assert.Equal(new[] { lineItemId }, metadata.LineItemIds);
                Assert.Contains("draft=\"true\"", metadata.ConfigurationXml);
                Assert.Contains("option=\"BLACK\"", metadata.ConfigurationXml);
                Assert.DoesNotContain("option=\"FIXED\"", metadata.ConfigurationXml);
                Assert.DoesNotContain("option=\"MESH\"", metadata.ConfigurationXml);

                // After the delete, nothing is configured for the header. A call with null connect
                // info is refused with an access fault instead of a failure result.
                Assert.Equal(ConfigurationResultCode.Success, client.DeleteConfiguration(connectInfo, new DeleteConfigParameters(header, lineItemId)).ResultCode);
                Assert.False(client.GetMetadata(connectInfo, header).IsConfigured);
                Assert.Throws<FaultException<IntegratorUserAccessFault>>(() => client.GetMetadata(null, header));
            }
        }

        [Fact]
        public void SaveAxConfigurationAnswersARecordPerSavedLineItem()
        {
            using (MSAxWebConfigSvcClient client = Opened(() => MSAxWebConfigSvcClient.Create(service.Endpoint("MSAx"), null, new NetTcpBinding(SecurityMode.None))))
            {
                client.AuthenticateClient(new MSAxClientConnectInfo { AxCompanyName = "usmf" });
                // Before anything is created in this session, the save answers a single record
                // marked unsuccessful.
                Assert.False(client.SaveAxConfiguration(SaveProcessFlags.None).Single().Success);
                ConfigHeader header = NewHeader();
                int lineItemId = client.CreateConfiguration(new NewModelConfigParameters(header, "CHAIR", "TASK")).LineItemId;

                // After one create, the save is expected to answer exactly one successful record
                // for that line item. That line item then shows in the header's metadata.
                ExpAxProcessedRecordResult record = client.SaveAxConfiguration(SaveProcessFlags.None).Single();

                Assert.True(record.Success);
                Assert.Equal(lineItemId, record.LineItemId);
                Assert.Equal(new[] { lineItemId }, client.GetMetadata(header).LineItemIds);
            }
        }

        [Fact]
        public void WorkOrdersComeOnePerSavedLineItemDirectlyOrThroughAJob()
        {
            using (NetSuiteWebConfigSvcClient client = Opened(() => NetSuiteWebConfigSvcClient.Create(service.Endpoint("NetSuite"), null, new NetTcpBinding(SecurityMode.None))))
            {
                client.AuthenticateClient(new NetSuiteClientConnectInfo());
                ConfigHeader header = NewHeader();
                // Two configurations are created and saved under one header, and their line item
                // ids are kept in creation order.
                int[] lineItemIds = Enumerable.Range(0, 2).Select(i =>
                {
                    client.CreateConfiguration(new NewModelConfigParameters(header, "CHAIR", "TASK"));
                    return client.SaveConfiguration().LineItemId;
                }).ToArray();

                // The work orders come back one per saved line item, in the same order, and each
                // one is successful and has a work order id.
                ExpNetSuiteResult[] orders = client.CreateWorkOrdersForSalesOrder(header).ToArray();
                Assert.Equal(lineItemIds, orders.Select(o => o.LineItemId));
                Assert.All(orders, o => Assert.True(o.Success && o.WorkOrderId != null));

                // The job form answers a single job id, and its status lists the same line items.
                // An unknown job id gives one failed result that carries a message.
                string jobId = client.CreateWorkOrdersForSalesOrderJob(header).Single().JobId;
                Assert.Equal(lineItemIds, client.GetWorkOrdersJobStatus(jobId).Select(o => o.LineItemId));
                ExpNetSuiteResult unknown = client.GetWorkOrdersJobStatus("no-such-job").Single();
                Assert.False(unknown.Success);
                Assert.NotNull(unknown.Message);
            }
        }
    }
}
