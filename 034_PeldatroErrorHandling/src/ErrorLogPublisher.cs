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
                String tabs = "-";
                String msg;
                XmlAttribute att;
                XmlAttribute pva;
                List<String> ll = new List<String>();
                bool publishVariantShow = false;

                while (root != null && !publishVariantShow)
                {
                    foreach (XmlNode n in root.ChildNodes)
                    {
                        if (n.Name.ToUpper() == "EXCEPTION")
                        {
                            if ((((pva = (XmlAttribute)n.Attributes.GetNamedItem("PublishVariant")) != null)) && (pva.Value == "Show"))
                            {
                                publishVariantShow = true;
                                break;
                            }
                            att = (XmlAttribute)n.Attributes.GetNamedItem("Message");
                            XmlAttribute attributeMethod = (XmlAttribute)n.Attributes.GetNamedItem("TargetSite");
                            
                            msg = "";
                            ll.Add(tabs + (att != null ? att.Value : Messages.MessageMissing) + " (" + Messages.Method + " " +
                                (attributeMethod != null ? attributeMethod.Value : Messages.NotDefined) + ")" + msg);

                            tabs += "-";

                            alElements.Add(n);
                        }
                    }
                    root = index > alElements.Count - 1 ? null : (XmlNode)alElements[index];
                    index++;
                }
                if (ll.Count > 0)
                {
                    ErrorLog.NewRecord(ll);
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
