/*
 * Turns an exception-details XML document into one indented text entry and writes it at error
 * level through a log4net logger. Publish walks EXCEPTION elements from the root down through
 * nested ones, adding a line per exception from its Message and TargetSite attributes, and
 * swallows any exception it raises.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Specialized;

using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.ApplicationLog
{
    public class ErrorLog4netPublisher : IExceptionXmlPublisher
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ErrorLog4netPublisher));

        public ErrorLog4netPublisher() {}

        public void Publish(XmlDocument exceptionInfo, NameValueCollection configSettings)
        {
            try
            {
                // Checked first so the XML is not walked when error output would be dropped
                // anyway.
                if (!log.IsErrorEnabled) return;

                XmlNode node = exceptionInfo.DocumentElement;
                ArrayList queuedNodes = new ArrayList();
                int i = 0;
                string indent = "  -";
                string logEntry = "";
                XmlAttribute attrMessage, attrTargetSite, attrPublish;
                bool isBreak = false;
 
                // Breadth-first walk: each EXCEPTION child is queued in queuedNodes and visited in turn,
                // so inner exceptions follow their outer one.
                while ((node != null) && (!isBreak))
                {
                    foreach (XmlNode childNode in node.ChildNodes)
                    {
                        if (childNode.Name.ToUpper() == "EXCEPTION")
                        {
                            attrPublish = (XmlAttribute)childNode.Attributes.GetNamedItem("PublishVariant");
                            // A PublishVariant of Show ends the whole walk, not just this level,
                            // but lines already gathered are still logged.
                            if ((attrPublish != null) && (attrPublish.Value == "Show"))
                            {
                                isBreak = true;
                                break;
                            }
                            attrMessage = (XmlAttribute)childNode.Attributes.GetNamedItem("Message");
                            attrTargetSite = (XmlAttribute)childNode.Attributes.GetNamedItem("TargetSite");
                            logEntry += "\r\n" + indent + ((attrMessage != null) ? attrMessage.Value : Messages.MessageMissing) + " (" + Messages.Method + " " + ((attrTargetSite != null) ? attrTargetSite.Value : Messages.NotDefined) + ")";
                            // Indent grows per exception, not per nesting level, so entries read "
                            // -", "  --" and so on in visiting order.
                            indent += "-";
                            queuedNodes.Add(childNode);
                        }
                    }
                    // With root holding A and A holding B, the queue becomes [A, B] and i goes 0,
                    // 1, 2; at i=2 no entry remains, node is null and the loop ends.
                    node = (i > queuedNodes.Count - 1) ? null : (XmlNode)queuedNodes[i];
                    i++;
                }
                if (logEntry.Length > 0)
                {
                    log.Error(logEntry);
                }
            }
            catch {}

            return;
        }
    }
}
