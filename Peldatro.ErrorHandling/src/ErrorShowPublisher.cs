/*
 * Formats every Exception element of an exception-management XML document into one text and shows
 * it in ErrorProtocolForm on a separate thread. Publish walks the tree breadth-first, listing each
 * Exception's TargetSite method and its indented Message, with no early stop. It then starts the
 * thread and returns without waiting for the window.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using System.Threading;
using System.Runtime.CompilerServices;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.ErrorHandling
{
    /// <summary>
    /// ErrorShowPublisher: Класс печати messages'ей.
    /// </summary>
    public class ErrorShowPublisher : IExceptionXmlPublisher
    {
        #region CtorDtor
        public ErrorShowPublisher()
        {
        }
        #endregion
        #region Членыы IExceptionXmlPublisher
        public void Publish(XmlDocument exceptionInfo, NameValueCollection configSettings)
        {
            //Получаем корень
            XmlNode root = exceptionInfo.DocumentElement;

            //Выполняем поиск по всему дереву
            System.Collections.ArrayList alElements = new System.Collections.ArrayList();
            int index = 0;
            String messages = "";
            // This walk has no try/catch, so anything thrown here reaches the caller of Publish.
            while (root != null)
            {
                foreach (XmlNode n in root.ChildNodes)
                {
                    if (n.Name.ToUpper() == "EXCEPTION")
                    {
                        XmlAttribute attributeMessage = (XmlAttribute)n.Attributes.GetNamedItem("Message");
                        XmlAttribute attributeMethod = (XmlAttribute)n.Attributes.GetNamedItem("TargetSite");
                        messages += " \r\n- " + Messages.Method + " " +
                            (attributeMethod != null ? attributeMethod.Value : Messages.NotDefined) + 
                            ":\r\n     " + (attributeMessage != null ? attributeMessage.Value : Messages.MessageMissing) + "\r\n";
                        alElements.Add(n);
                    }
                }
                root = index > alElements.Count - 1 ? null : (XmlNode)alElements[index];
                index++;
            }

            //ВЫВОД ИНФОРМАЦИИ…
            Thread thr = new Thread(this.Show);
            // The new thread runs in the application culture. As a default foreground thread, it
            // keeps the process running while the window is open.
            thr.CurrentUICulture = thr.CurrentCulture = Peldatro.ApplicationEnviroment.ApplicationEnviroment.AppCulture;
            thr.Start(messages);
        }

        /// <summary>
        /// Runs on that thread, so the modal dialog blocks only that thread.
        /// </summary>
        private void Show(object param)
        {
            String messages = (string)param;
            ErrorProtocolForm frmError = new ErrorProtocolForm();
            frmError.ShowDialog(messages);
        }
        #endregion
    }
}
