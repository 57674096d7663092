/*
 * Drives one configurator session from start to finish. It signs in, creates a configuration,
 * gives each category the first state graph flags as IsError its first option, prints the
 * selections, saves, and reports what is stored under the header. Every service result passes
 * through Failed, and the first failure ends the run with exit code 1. The header built at the
 * start is the one queried at the end.
 */
using System;
using System.Linq;
using System.ServiceModel;
using Renlerio.Services.WebConfigurator.Contracts;

namespace Example
{
    /// <summary>
    /// Configures a chair through WebConfigSvcClient: sign in, create from the catalog's model, select an option for
    /// each required category, save, and list the header's line items. The argument is the service's base address.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            var baseAddress = new Uri(args.Length > 0 ? args[0] : "net.tcp://localhost:8733/WebConfigurator/");
            // The using block disposes the client on every return, including the early returns of
            // 1.
            using (WebConfigSvcClient client = WebConfigSvcClient.Create(new Uri(baseAddress, "WebConfig"), null, new NetTcpBinding(SecurityMode.None)))
            {
                client.AuthenticateClient(new ClientConnectInfo { AuthUserName = "example" });
                var header = new ConfigHeader("Quote", "Q-" + DateTime.Now.ToString("yyyyMMddHHmmss"));

                CreateConfigurationResult created = client.CreateConfiguration(new NewModelConfigParameters(header, "CHAIR", "TASK"));
                if (Failed(created))
                    return 1;
                Console.WriteLine("Created line item " + created.LineItemId);
                foreach (ConfigurationMessage message in created.Configuration.Messages)
                    Console.WriteLine("  " + message.Kind + ": " + message.Text);

                // Options are requested so that category.Options[0] exists below; this graph is
                // read once, before any update.
                ConfigurationStateGraphBase graph = client.GetStateGraph(new ConfigStateGraphParameters(StateGraphSpec.IncludeCategories | StateGraphSpec.IncludeCategories_Options));
                // OfType keeps only StateGraphCategory entries, the type that carries IsError.
                foreach (StateGraphCategory category in graph.Categories.OfType<StateGraphCategory>().Where(c => c.IsError))
                {
                    // A failure here exits at once and leaves earlier selections unsaved.
                    if (Failed(client.UpdateConfiguration(new UpdateConfigParameters(SelectionChange.Add(category.Options[0].Id, category.Id)))))
                        return 1;
                }

                Console.WriteLine("Selections:");
                foreach (StateGraphCategoryBase category in client.GetStateGraph(new ConfigStateGraphParameters()).Categories)
                    foreach (StateGraphSelectionBase selection in category.Selections ?? new StateGraphSelectionBase[0])
                        Console.WriteLine("  " + category.Desc + ": " + selection.Desc);

                SaveConfigurationResult saved = client.SaveConfiguration();
                if (Failed(saved))
                    return 1;
                Console.WriteLine("Saved line item " + saved.LineItemId + (saved.Configuration.HasErrors ? " with errors" : " without errors"));

                ConfigurationMetadata metadata = client.GetMetadata(header);
                // Ids are joined with ", ", so 1001 and 1002 print as "line items 1001, 1002".
                Console.WriteLine("Header " + header.Type + " " + header.Id + ": line items " + string.Join(", ", metadata.LineItemIds) + (metadata.IsReadOnly ? " (read-only)" : ""));
            }
            return 0;
        }

        private static bool Failed(ConfigurationResult result)
        {
            // Only Failure counts as failed; any other result code passes.
            if (result.ResultCode != ConfigurationResultCode.Failure)
                return false;
            Console.Error.WriteLine("Failed (" + result.FailureCode + "):");
            // A null message list prints no messages.
            foreach (ConfigurationResultMessage message in result.ResultMessages ?? new ConfigurationResultMessage[0])
                Console.Error.WriteLine("  " + message.Message);
            return true;
        }
    }
}
