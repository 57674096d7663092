// Stand-in for the platform's Renlerio.MPC.Common.Documents: a configuration's line item as plain XML.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Renlerio.MPC.Common.Documents
{
    [Flags]
    public enum ConfigurationOptions
    {
        None = 0,
    }

    public class Configuration
    {
        private readonly CompatEngine engine;

        public Configuration(CompatEngine engine)
        {
            this.engine = engine;
        }

        public string GetLineItemXml(ConfigurationOptions options)
        {
            return new XElement("lineItem",
                new XAttribute("id", engine.ActualLineItemId),
                new XAttribute("series", engine.SeriesId ?? ""),
                new XAttribute("model", engine.ModelId ?? ""),
                new XAttribute("variant", engine.ModelVariantId ?? ""),
                new XAttribute("draft", engine.IsDraft),
                new XAttribute("hasErrors", engine.HasErrors),
                new XAttribute("locked", engine.LockOnSave),
                engine.UILanguage == null ? null : new XAttribute("language", engine.UILanguage),
                engine.FormattingCulture == null ? null : new XAttribute("culture", engine.FormattingCulture),
                engine.ContextProperties.Select(c => new XElement("context", new XAttribute("name", c.Key), new XAttribute("value", c.Value ?? ""))),
                engine.Selections.Select(s => new XElement("selection", new XAttribute("category", s.CategoryId), new XAttribute("option", s.OptionId),
                    new XAttribute("optionClientId", s.OptionClientId), new XAttribute("index", s.Index))),
                engine.PropertyValues.Select(p => new XElement("property", new XAttribute("id", p.Key), new XAttribute("value", Convert.ToString(p.Value, CultureInfo.InvariantCulture)))))
                .ToString(SaveOptions.DisableFormatting);
        }

        public static int ExtractLineItemId(string lineItemXml)
        {
            return (int)XElement.Parse(lineItemXml).Attribute("id");
        }

        public static bool ExtractHasErrors(string lineItemXml)
        {
            return (bool)XElement.Parse(lineItemXml).Attribute("hasErrors");
        }
    }
}
