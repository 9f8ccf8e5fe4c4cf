// Stand-in for Microsoft's Exception Management Application Block, which no registry serves.
// Publish builds an XML report of the exception chain (nested Exception elements, one attribute per
// public property, a StackTrace child) and hands it to each publisher that the program's
// configuration section "exceptionManagement" names:
//   <exceptionManagement mode="on">
//     <publisher assembly="Peldatro.ApplicationLog" type="Peldatro.ApplicationLog.ErrorLog4netPublisher" />
//   </exceptionManagement>
// Without the section the report goes to System.Diagnostics.Trace.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.Reflection;
using System.Xml;

namespace Microsoft.ApplicationBlocks.ExceptionManagement
{
    public static class ExceptionManager
    {
        private const string SectionName = "exceptionManagement";

        private static readonly Dictionary<string, List<DateTime>> published = new Dictionary<string, List<DateTime>>();

        public static void Publish(Exception exception)
        {
            Publish(exception, (NameValueCollection)null);
        }

        public static void Publish(Exception exception, NameValueCollection additionalInfo)
        {
            if (exception == null) return;
            XmlDocument report = CreateReport(exception, additionalInfo);
            XmlNode section = null;
            try { section = ConfigurationManager.GetSection(SectionName) as XmlNode; }
            catch (ConfigurationException ex) { Trace.WriteLine(ex.ToString()); }

            // Without the section this stub only writes the report to Trace, whereas the
            // Application Block's default publisher writes it to the Windows event log.
            if (section == null)
            {
                Trace.WriteLine(report.OuterXml);
                return;
            }
            if (string.Equals(Attribute(section, "mode"), "off", StringComparison.OrdinalIgnoreCase)) return;

            foreach (XmlNode node in section.SelectNodes("publisher"))
            {
                if (string.Equals(Attribute(node, "mode"), "off", StringComparison.OrdinalIgnoreCase)) continue;
                NameValueCollection settings = new NameValueCollection();
                foreach (XmlAttribute attribute in node.Attributes) settings.Add(attribute.Name, attribute.Value);
                try
                {
                    // Every publisher is taken as an IExceptionXmlPublisher here, whereas the
                    // Application Block also loads IExceptionPublisher types and hands them the
                    // exception itself unless the publisher's exceptionFormat attribute asks for
                    // XML.
                    Type type = Assembly.Load(Attribute(node, "assembly")).GetType(Attribute(node, "type"), true);
                    ((IExceptionXmlPublisher)Activator.CreateInstance(type)).Publish(report, settings);
                }
                catch (Exception ex)
                {
                    // A failing publisher only goes to Trace here, whereas the Application Block
                    // reports the failure through its default publisher.
                    Trace.WriteLine(ex.ToString());
                    Trace.WriteLine(report.OuterXml);
                }
            }
        }

        /// <summary>Publishes at most once per period for the same caller and exception type.</summary>
        public static void Publish(Exception exception, object caller, TimeSpan period)
        {
            Publish(exception, caller, period, 1);
        }

        /// <summary>Publishes at most count times (at least once) per period for the same caller and
        /// exception type; a null period publishes every time.</summary>
        public static void Publish(Exception exception, object caller, TimeSpan? period, int count)
        {
            if (period == null || GetPublishPermission(exception, caller, period.Value, count))
                Publish(exception);
        }

        public static bool GetPublishPermission(Exception exception, object caller, TimeSpan period, int count)
        {
            if (exception == null) return false;
            string key = (caller == null ? "" : caller.GetType().FullName + "#" + caller.GetHashCode()) + "|" + exception.GetType().FullName;
            DateTime now = DateTime.UtcNow;
            lock (published)
            {
                List<DateTime> times;
                if (!published.TryGetValue(key, out times)) published[key] = times = new List<DateTime>();
                times.RemoveAll(t => now - t >= period);
                if (times.Count >= Math.Max(count, 1)) return false;
                times.Add(now);
                return true;
            }
        }

        private static string Attribute(XmlNode node, string name)
        {
            XmlNode attribute = node.Attributes?.GetNamedItem(name);
            return attribute?.Value;
        }

        private static XmlDocument CreateReport(Exception exception, NameValueCollection additionalInfo)
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("ExceptionInformation");
            document.AppendChild(root);
            // Only the caller's information is added here, whereas the Application Block also
            // records the machine name, time, application domain and thread identity.
            if (additionalInfo != null)
            {
                XmlElement info = document.CreateElement("AdditionalInformationProperty");
                foreach (string name in additionalInfo) info.SetAttribute(XmlConvert.EncodeName(name), additionalInfo[name]);
                root.AppendChild(info);
            }

            XmlElement parent = root;
            for (Exception current = exception; current != null; current = current.InnerException)
            {
                XmlElement element = document.CreateElement("Exception");
                element.SetAttribute("ExceptionType", current.GetType().FullName);
                MethodBase site = current.TargetSite;
                element.SetAttribute("TargetSite", site?.ToString() ?? "");
                element.SetAttribute("TargetClass", site?.DeclaringType?.ToString() ?? "");
                element.SetAttribute("TargetMethod", site?.Name ?? "");
                foreach (PropertyInfo property in current.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.GetIndexParameters().Length > 0 || property.Name == "InnerException" || property.Name == "StackTrace"
                        || property.Name == "TargetSite" || property.Name == "Data") continue;
                    object value;
                    try { value = property.GetValue(current, null); }
                    catch (Exception) { continue; }
                    if (value != null) element.SetAttribute(property.Name, value.ToString());
                }
                XmlElement stackTrace = document.CreateElement("StackTrace");
                stackTrace.InnerText = current.StackTrace ?? "";
                element.AppendChild(stackTrace);
                parent.AppendChild(element);
                parent = element;
            }
            return document;
        }
    }

    /// <summary>Hands the "exceptionManagement" configuration section to ExceptionManager as XML.</summary>
    public class ExceptionManagerSectionHandler : IConfigurationSectionHandler
    {
        public object Create(object parent, object configContext, XmlNode section)
        {
            return section;
        }
    }
}
