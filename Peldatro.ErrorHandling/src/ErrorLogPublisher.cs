/*
 * Turns the Exception elements of an exception-management XML document into one error-log record.
 * Publish walks the tree breadth-first and makes a dash-prefixed line from each Exception's
 * Message and TargetSite. The walk stops early at an Exception marked PublishVariant="Show". The
 * lines gathered so far go to ErrorLog.NewRecord, and any failure is swallowed.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.ErrorHandling
{
    public class ErrorLogPublisher : IExceptionXmlPublisher
    {
        #region CtorDtor
        public ErrorLogPublisher()
        {
        }
        #endregion
        #region Членыы IExceptionXmlPublisher
        public void Publish(XmlDocument exceptionInfo, NameValueCollection configSettings)
        {
            try
            {
                //Получаем корень
                XmlNode root = exceptionInfo.DocumentElement;

                //Выполняем поиск по всему дереву
                System.Collections.ArrayList alElements = new System.Collections.ArrayList();
                int index = 0;
                // The prefix grows by one dash for each Exception found anywhere in the walk, not
                // for each nesting level: the first line starts with "-", the second with "--".
                String tabs = "-";
                String msg;
                XmlAttribute attributeMessage;
                XmlAttribute attributePublishVariant;
                List<String> messages = new List<String>();
                bool publishVariantShow = false;

                while (root != null && !publishVariantShow)
                {
                    foreach (XmlNode n in root.ChildNodes)
                    {
                        if (n.Name.ToUpper() == "EXCEPTION")
                        {
                            // A Show-marked Exception ends the whole walk, but lines gathered
                            // before it are still logged.
                            if ((((attributePublishVariant = (XmlAttribute)n.Attributes.GetNamedItem("PublishVariant")) != null)) && (attributePublishVariant.Value == "Show"))
                            {
                                publishVariantShow = true;
                                break;
                            }
                            attributeMessage = (XmlAttribute)n.Attributes.GetNamedItem("Message");
                            XmlAttribute attributeMethod = (XmlAttribute)n.Attributes.GetNamedItem("TargetSite");
                            
                            msg = "";
                            messages.Add(tabs + (attributeMessage != null ? attributeMessage.Value : Messages.MessageMissing) + " (" + Messages.Method + " " +
                                (attributeMethod != null ? attributeMethod.Value : Messages.NotDefined) + ")" + msg);

                            tabs += "-";

                            alElements.Add(n);
                        }
                    }
                    // alElements works as a queue, and each pass scans the children of the next
                    // collected Exception. For document, A, B: the passes visit the root, then A,
                    // then B; index 2 then exceeds the last slot and the loop ends.
                    root = index > alElements.Count - 1 ? null : (XmlNode)alElements[index];
                    index++;
                }
                if (messages.Count > 0)
                {
                    ErrorLog.NewRecord(messages);
                }
            }
            catch
            {
                //Если не получилось, то ну и хорошо считаем логирование и обработку ошибки оконченной
            }
        }
        #endregion
    }
}
