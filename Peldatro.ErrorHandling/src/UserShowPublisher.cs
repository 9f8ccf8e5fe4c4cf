/*
 * Shows the exceptions from an exception-management XML document to the user in UserErrorForm, and
 * can drop messages that arrive less than a second apart. Publish first throttles under a lock on
 * a static timestamp. It then walks the Exception elements breadth-first until it meets one marked
 * PublishVariant="Print", building a full text and a short corner text. Finally it opens the form
 * on a new thread; every failure is swallowed.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Xml;
using System.Threading;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.ErrorHandling
{
    public class UserShowPublisher : IExceptionXmlPublisher
    {
        /// <summary>
        /// Static, so all instances share the timestamp and its lock.
        /// </summary>
        private static LastPublishTime lastPublishTime = new LastPublishTime();
        private const int limSec = 1; //Ограничения на вывод сообщения: не чаще, чем раз в секунду

        #region CtorDtor
        #endregion
        #region Членыы IExceptionXmlPublisher
        public void Publish(XmlDocument exceptionInfo, NameValueCollection configSettings)
        {
            try
            {
                lock (lastPublishTime)
                {
                    // Throttling applies only when skipMessages is "on", in any letter case. The
                    // timestamp is updated on every call that gets past this check, so with
                    // throttling on, a message 0.5 s after a shown one is dropped.
                    if ((configSettings["skipMessages"] != null) && (configSettings["skipMessages"].ToLower() == "on"))
                    {
                        if ((DateTime.Now - lastPublishTime.lastPublishTime).TotalSeconds < limSec)
                        {
                            return;
                        }
                    }
                    lastPublishTime.lastPublishTime = DateTime.Now;
                }                

                //Получаем корень
                XmlNode root = exceptionInfo.DocumentElement;

                //Выполняем поиск по всему дереву
                System.Collections.ArrayList alElements = new System.Collections.ArrayList();
                int index = 0;
                String messageText = "";
                String cornerMessageText = "";
                XmlAttribute attributeMessage, attributePublishVariant;
                bool publishVariantPrint = false;
                bool deadPool = true;

                while (root != null && !publishVariantPrint)
                {
                    foreach (XmlNode n in root.ChildNodes)
                    {
                        if (n.Name.ToUpper() == "EXCEPTION")
                        {
                            // A Print-marked Exception ends the walk, and entries gathered before
                            // it are still shown.
                            if ((((attributePublishVariant = (XmlAttribute)n.Attributes.GetNamedItem("PublishVariant")) != null)) && (attributePublishVariant.Value == "Print"))
                            {
                                publishVariantPrint = true;
                                break;
                            }

                            // Only the first Exception is checked: if its ExceptionType contains
                            // "System.", the corner text becomes the support notice. ExceptionType
                            // is read without a null check, so when it is missing the outer catch
                            // ends Publish and nothing is shown.
                            if (deadPool)
                            {
                                if (((XmlAttribute)n.Attributes.GetNamedItem("ExceptionType")).Value.Contains("System."))
                                {
                                    cornerMessageText += string.Format(Messages.NotScaryUserMessageText, OEMResources.Items.SupportMail);
                                }
                                deadPool = false;
                            }
                            attributeMessage = (XmlAttribute)n.Attributes.GetNamedItem("Message");
                            messageText += " \r\n" + (attributeMessage != null ? attributeMessage.Value : "Сообщение отсутствует...") + "\r\n";
                            messageText += new String('=', 60);
                            alElements.Add(n);
                            // Once the corner text is non-empty it never changes, so it holds
                            // either the support notice or the first Exception's message.
                            cornerMessageText = cornerMessageText.Length > 0 ? cornerMessageText : (attributeMessage != null ? attributeMessage.Value : "Ошибка!");
                        }
                    }
                    root = index > alElements.Count - 1 ? null : (XmlNode)alElements[index];
                    index++;
                }
                // Empty when there is no Exception or none comes before a Print-marked one; then
                // no window opens.
                if (messageText != "")
                {
                    Hashtable parameters = new Hashtable();
                    parameters["cornerMessageText"] = cornerMessageText;
                    parameters["messageText"] = messageText;
                    // The display thread copies the caller's culture and UI culture.
                    Thread thr = new Thread(this.Show) {
                        CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture,
                        CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture,
                    };
                    thr.Start(parameters);
                }
            }
            catch
            {
                //Если не получилось, то ну и хорошо считаем логирование и обработку ошибки оконченной
            }
        }

        private void Show(object param)
        {
            Hashtable parameters = (Hashtable)param;    
            UserErrorForm frmError = new UserErrorForm();            
            frmError.ShowDialog((String)parameters["cornerMessageText"], (String)parameters["messageText"], null);
        }
        #endregion
    }

}
