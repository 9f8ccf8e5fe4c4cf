using System;
using System.Xml;
using System.Collections;
using System.Collections.Specialized;

using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.ApplicationLog
{
    /// <summary>
    /// Publishes an exception report from the Exception Management block to the log4net error log
    /// as one entry, one line per nested exception.
    /// </summary>
    public class ErrorLog4netPublisher : IExceptionXmlPublisher
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(ErrorLog4netPublisher));

        public ErrorLog4netPublisher() {}

        public void Publish(XmlDocument exceptionInfo, NameValueCollection configSettings)
        {
            try
            {
                if (!log.IsErrorEnabled) return;

                XmlNode node = exceptionInfo.DocumentElement;
                ArrayList arr = new ArrayList();
                int i = 0;
                string indent = "  -";
                string logEntry = "";
                string nodeStr;
                XmlAttribute attrName, attrTag, attrPublish;
                bool isBreak = false;
 
                // Breadth-first walk: each EXCEPTION child is queued in arr and visited in turn,
                // so inner exceptions follow their outer one.
                while ((node != null) && (!isBreak))
                {
                    foreach (XmlNode chldNode in node.ChildNodes)
                    {
                        if (chldNode.Name.ToUpper() == "EXCEPTION")
                        {
                            attrPublish = (XmlAttribute)chldNode.Attributes.GetNamedItem("PublishVariant");
                            // An exception marked PublishVariant="Show" stops the whole walk;
                            // lines gathered so far are still logged.
                            if ((attrPublish != null) && (attrPublish.Value == "Show"))
                            {
                                isBreak = true;
                                break;
                            }
                            attrName = (XmlAttribute)chldNode.Attributes.GetNamedItem("Message");
                            attrTag = (XmlAttribute)chldNode.Attributes.GetNamedItem("TargetSite");
                            nodeStr = "";
                            logEntry += "\r\n" + indent + ((attrName != null) ? attrName.Value : Messages.MessageMissing) + " (" + Messages.Method + " " + ((attrTag != null) ? attrTag.Value : Messages.NotDefined) + ")" + nodeStr;
                            // Each deeper exception gets one more dash, e.g. "  -", "  --", "
                            // ---".
                            indent += "-";
                            arr.Add(chldNode);
                        }
                    }
                    // When the queue is used up, node becomes null and the loop ends.
                    node = (i > arr.Count - 1) ? null : (XmlNode)arr[i];
                    i++;
                }
                // Nothing is logged when no EXCEPTION element was found or the first one was
                // marked Show.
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
