/*
 * Reads and writes a B-Series device's SIP account settings and DTMF signal settings through
 * sip_cgi, using the same action=get reply and action=set request for both. Parsing the reply
 * records device capabilities in instance fields: whether accounts carry callee lists, whether
 * DTMF signals accept BreakCall, and the highest DTMF signal index. Before a set, checks consult
 * these fields and, when a capability is still unknown, call the matching getter to fill them in.
 * They then throw ParameterNotSupportedException if a requested feature is missing. The set
 * builders expand accounts and signals into indexed query parameters, padding callees to five and
 * signals to the count the device reported.
 */
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using Peldatro.WebSourceView;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using VideoSource;

namespace Peldatro.BSeries.API
{
    /// <summary>
    /// Запросы к устройствам Peldatro B-Series по sip_cgi.
    /// </summary>
    internal class SipCgiRequest : BSeriesCgiRequest
    {
        /// <summary>
        /// Максимальное число контактов.
        /// </summary>
        private const int calleesMaxCount = 5;

        /// <summary>
        /// Признак возможности передачи в устройство списка вызываемых контактов (есть контакты / нет контактов).
        /// null - признак неизвестен, устройство еще не опрашивалось.
        /// </summary>
        private bool? _canSetCallees;

        /// <summary>
        /// Признак возможности передачи в устройство признака BreakCall для передаваемых сигналов.
        /// true - BreakCall можно устанавливать.
        /// false - устройство не поддерживает установку BreakCall.
        /// null - признак неизвестен, устройство еще не опрашивалось.
        /// </summary>
        private bool? _canSetDtmfBreakCall;

        /// <summary>
        /// Количество полученных в ответе устройства индексов передаваемых сигналов.
        /// </summary>
        private int _dtmfSignalsMaxCount;


        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="conString">Строка подключения к устройству.</param>
        /// <param name="networkTimeouts">Предоставляет доступ к таймаутам при выполнении запросов к камере по сети.</param>
        public SipCgiRequest(ConString conString, INetworkTimeoutAggregator networkTimeouts)
            : base(conString, networkTimeouts)
        {
        }


        #region Методы
        /// <summary>
        /// Получение настроек SIP-клиента устройства.
        /// </summary>
        /// <returns>Настройки SIP-клиентов устройства.</returns>
        public List<SipAccountOptions> GetSipAccountOptions()
        {
            List<SipAccountOptions> options = new List<SipAccountOptions>();
            try
            {
                const string requestStr = "/cgi-bin/sip_cgi?action=get";

                CameraResponse response = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);

                // As a side effect, parsing sets _canSetCallees, which
                // ThrowIfCalleesSetButNotSupported depends on.
                options = ParseGetAccountOptionsResponse(response.BodyLines);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(conString, nameof(SipAccountOptions), ex);
            }

            return options;
        }

        /// <summary>
        /// Установка значений настроек SIP-клиента устройства.
        /// </summary>
        /// <param name="options">Настройки SIP-клиентов устройства.</param>
        public void SetSipAccountOptions(List<SipAccountOptions> options)
        {
            try
            {
                // Runs before the request is built; it may send its own get request to learn
                // whether callees are supported, and any failure there is wrapped by the catch
                // below.
                ThrowIfCalleesSetButNotSupported(options);

                string requestStr = "/cgi-bin/sip_cgi?action=set";
                // Accounts are numbered from 1 by their position in the list, so for [null, a]
                // only parameters with suffix 2 are written.
                FillSetAccountOptionsRequest(options, ref requestStr);

                CameraResponse response = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(conString, nameof(SipAccountOptions), ex);
            }
        }

        /// <summary>
        /// Получение настроек передачи DTMF-сигналов.
        /// </summary>
        /// <returns>Настройки передачи DTMF-сигналов.</returns>
        public DtmfOptions GetDtmfOptions()
        {
            DtmfOptions options = new DtmfOptions();
            try
            {
                const string requestStr = "/cgi-bin/sip_cgi?action=get";

                CameraResponse response = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);

                // The parse call is evaluated first as an argument, so _dtmfSignalsMaxCount and
                // _canSetDtmfBreakCall are read after it has reset and filled them; at that point
                // _canSetDtmfBreakCall is true or false, never null, as the cast requires.
                options = new DtmfOptions(ParseGetDtmfOptionsResponse(response.BodyLines), _dtmfSignalsMaxCount, (bool)_canSetDtmfBreakCall);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsReceptionException(conString, nameof(DtmfSignal), ex);
            }

            return options;
        }

        /// <summary>
        /// Установка параметров передачи DTMF-сигналов.
        /// </summary>
        public void SetDtmfOptions(DtmfOptions options)
        {
            try
            {
                // The BreakCall check runs before the count check, so if it polls the device the
                // count is already filled, and no second poll is needed unless the device reported
                // no signals.
                ThrowIfDtmfBreakCallSetButNotSupported(options);
                GetDtmfSignalsMaxCountIfNotSet(options);

                string requestStr = "/cgi-bin/sip_cgi?action=set";
                // Only options.Signals is sent; the count carried by options is used only through
                // GetDtmfSignalsMaxCountIfNotSet.
                FillSetDtmfOptionsRequest(options.Signals, ref requestStr);

                CameraResponse response = HttpSource.GetCameraResponse(requestStr, conString, networkTimeouts);
                ThrowExceptionIfErrorRespose(conString, requestStr, response.BodyLinesStr, response.ResponseCode);
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                throw new CameraParamsSetException(conString, nameof(DtmfSignal), ex);
            }
        }
        #endregion


        #region Вспомогательные методы
        /// <summary>
        /// Проверка попытки установки списка вызываемых контактов на устройство без их поддержки.
        /// Если попытка установки есть и устройство не поддерживает установку контактов, то будет брошено исключение.
        /// </summary>
        private void ThrowIfCalleesSetButNotSupported(List<SipAccountOptions> options)
        {
            // 1. Если есть параметры контактов для отправки на устройство,
            // то получаем параметры SIP-аккаунтов от устройства.
            bool canSetCallees = false;
            // Null accounts and accounts with null Callees don't count as a request to set
            // callees, but an empty non-null list does.
            foreach (SipAccountOptions option in options)
            {
                if (option == null || option.Callees == null)
                    continue;

                canSetCallees = true;
                break;
            }

            if (canSetCallees && (_canSetCallees == null))
            {
                // Called only for its side effect on _canSetCallees; the returned list is
                // discarded.
                GetSipAccountOptions();
            }

            // 2. Если устройство не поддерживает установку контактов, то бросаем исключение.
            if (canSetCallees && _canSetCallees != null && _canSetCallees == false)
            {
                // Reached only when callees were requested and the device's reply, now or at an
                // earlier parse, left the last parsed account without a callee list.
                throw new ParameterNotSupportedException("Callees");
            }
        }

        /// <summary>
        /// Проверка попытки установки BreakCall на устройство, которое не умеет это сделать.
        /// Если попытка установки есть и устройство не поддерживает установку, то будет брошено исключение.
        /// </summary>
        private void ThrowIfDtmfBreakCallSetButNotSupported(DtmfOptions options)
        {
            // 1. Если в настройках указана поддержка BreakCall, то запоминаем это и дальнейшая проверка не нужна.
            if (options.BreakCallSupported)
            {
                // A caller's BreakCallSupported flag overrides any cached false and skips polling
                // entirely.
                _canSetDtmfBreakCall = true;
                return;
            }

            // 2. Если переданный список сигналов содержит BreakCall, то получаем настройки от устройства.
            bool isSetingRequireGetting = false;

            // Null signals are skipped; a single non-null BreakCall, whether true or false, is
            // enough to require the capability.
            foreach (var item in options.Signals)
            {
                if (item == null)
                    continue;

                if (item.BreakCall != null)
                {
                    isSetingRequireGetting = true;
                    break;
                }
            }

            // Опрашиваем устройство, только если признак _canSetDtmfBreakCall еще неизвестен.
            if (isSetingRequireGetting && (_canSetDtmfBreakCall == null))
            {
                // The returned options are discarded; the call only sets _canSetDtmfBreakCall,
                // which parsing leaves true or false.
                GetDtmfOptions();
            }

            // 3. Если устройство не поддерживает установку, то бросаем исключение.
            if (isSetingRequireGetting && _canSetDtmfBreakCall != null && _canSetDtmfBreakCall == false)
            {
                // Reached when BreakCall values were passed but no dtmfbreakcallN key appeared in
                // the device's reply.
                throw new ParameterNotSupportedException("BreakCall");
            }
        }

        /// <summary>
        /// Если максимальное количество индексов передаваемых сигналов равно 0 (устройство еще не опрашивалось
        /// и в настройках оно не указано), то опрашиваем устройство для получения всех индексов.
        /// </summary>
        /// <param name="options"></param>
        private void GetDtmfSignalsMaxCountIfNotSet(DtmfOptions options)
        {
            // 0 means unknown; a cached nonzero count is kept even if options carries a different
            // value.
            if (_dtmfSignalsMaxCount == 0)
            {
                _dtmfSignalsMaxCount = options.SignalsMaxCount;
            }

            if (_dtmfSignalsMaxCount == 0)
            {
                // Polls the device so the count comes from the highest dtmfsignalN index in its
                // reply; if it stays 0, no DTMF parameters are sent.
                GetDtmfOptions();
            }
        }

        /// <summary>
        /// Получение настроек SIP-клиентов из ответа устройства.
        /// </summary>
        private List<SipAccountOptions> ParseGetAccountOptionsResponse(Hashtable respBodyLines)
        {
            // The base-class ParseListResponse gets the key prefix "accountenable" and this
            // per-index factory, which uses the index as the device's key suffix, e.g. accname2
            // for index 2.
            return ParseListResponse(respBodyLines, "accountenable", accIndex =>
            {
                SipAccountOptions accOptions = new SipAccountOptions();

                var accKey = $"accountenable{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    // Only the exact value "on" counts as enabled, here and for every on/off key
                    // below.
                    accOptions.IsAccountEnabled = (respBodyLines[accKey].ToString() == "on");
                }

                accKey = $"accname{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    accOptions.DisplayName = respBodyLines[accKey].ToString();
                }

                accKey = $"accnumber{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    accOptions.Login = respBodyLines[accKey].ToString();
                }

                accKey = $"accuser{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    accOptions.AuthLogin = respBodyLines[accKey].ToString();
                }

                accKey = $"accpassword{accIndex}";
                // An empty password in the reply is not copied into Password.
                if (respBodyLines.Contains(accKey) && !string.IsNullOrEmpty(respBodyLines[accKey].ToString()))
                {
                    accOptions.Password = respBodyLines[accKey].ToString();
                }

                accKey = $"accport{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    // Convert.ToInt32 throws on a non-numeric value, and GetSipAccountOptions
                    // wraps that in CameraParamsReceptionException.
                    accOptions.ClientSipPort = Convert.ToInt32(respBodyLines[accKey]);
                }

                accKey = $"serverenable{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    accOptions.IsRegistrationEnabled = (respBodyLines[accKey].ToString() == "on");
                }

                accKey = $"regserverdhcp{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    accOptions.IsGetRegServerByDhcpEnabled = (respBodyLines[accKey].ToString() == "on");
                }

                accKey = $"regserverurl{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    accOptions.RegServerUrl = respBodyLines[accKey].ToString();
                }

                accKey = $"regserverport{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    accOptions.RegServerPort = Convert.ToInt32(respBodyLines[accKey]);
                }

                accKey = $"sipserverurl{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    accOptions.SipServerUrl = respBodyLines[accKey].ToString();
                }

                accKey = $"sipserverport{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    accOptions.SipServerPort = Convert.ToInt32(respBodyLines[accKey]);
                }

                accKey = $"natenable{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    accOptions.IsStunEnabled = (respBodyLines[accKey].ToString() == "on");
                }

                accKey = $"stunurl{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    accOptions.StunServerUrl = respBodyLines[accKey].ToString();
                }

                accKey = $"stunport{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    accOptions.StunServerPort = Convert.ToInt32(respBodyLines[accKey]);
                }

                accKey = $"proxydhcp{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    accOptions.IsGetProxyServerByDhcpEnabled = (respBodyLines[accKey].ToString() == "on");
                }

                accKey = $"proxyserverurl{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    accOptions.ProxyServerUrl = respBodyLines[accKey].ToString();
                }

                accKey = $"proxyserverport{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    accOptions.ProxyServerPort = Convert.ToInt32(respBodyLines[accKey]);
                }

                accKey = $"streamtype{accIndex}";
                if (respBodyLines.Contains(accKey))
                {
                    // Unrecognized values map to Undefined, which FillSetAccountOptionsRequest
                    // then leaves out of the set request.
                    accOptions.StreamType = FromString((string)respBodyLines[accKey]);
                }

                // Contacts use keys such as acc2contactnumber3 for account 2, contact 3, and are
                // checked for contacts 1 through 5.
                for (int calleeIndex = 1; calleeIndex <= calleesMaxCount; calleeIndex++)
                {
                    var isEnabled = false;
                    string number = null;

                    accKey = $"acc{accIndex}contactenable{calleeIndex}";
                    if (respBodyLines.Contains(accKey))
                    {
                        isEnabled = respBodyLines[accKey].ToString() == "on";
                    }

                    accKey = $"acc{accIndex}contactnumber{calleeIndex}";
                    if (respBodyLines.Contains(accKey))
                    {
                        number = respBodyLines[accKey].ToString();
                    }

                    // The list is created at the first contact whose number key exists, even if
                    // its value is empty; a blank acc1contactnumber1 gives account 1 an empty list
                    // and marks callees as supported.
                    if (accOptions.Callees == null)
                    {
                        if (number == null)
                        {
                            // Устройство не прислало настроек контактов, значит устройство не поддерживает этой функции.
                            // Не создаем список контактов.
                            continue;
                        }

                        // Устройство прислало номер контакта, значит устройство поддерживает список вызываемых контактов.
                        accOptions.Callees = new List<SipAccountOptions.Callee>();
                        accOptions.CalleesMaxCount = calleesMaxCount;
                    }

                    // Номер контакта пуст. Не добавляем такой контакт в список.
                    if (string.IsNullOrEmpty(number))
                    {
                        // Blank numbers are dropped together with their enable flags, so the list
                        // keeps only filled contacts, in order.
                        continue;
                    }

                    accOptions.Callees.Add(new SipAccountOptions.Callee(isEnabled, number));
                }

                // Set for each parsed account, so after parsing the field reflects the last
                // account the factory handled.
                _canSetCallees = (accOptions.Callees != null);
                return accOptions;
            });
        }

        /// <summary>
        /// Получение настроек передачи DTMF-сигналов.
        /// </summary>
        private List<DtmfSignal> ParseGetDtmfOptionsResponse(Hashtable respBodyLines)
        {
            // Сбрасываем признаки, полученные от устройства.
            _dtmfSignalsMaxCount = 0;
            // Both flags are reset before each parse, so a reply without dtmfbreakcall keys turns
            // a cached true into false.
            _canSetDtmfBreakCall = false;

            return ParseListResponse(respBodyLines, "dtmfsignal", signalIndex =>
            {
                string signal = null;
                if (respBodyLines.Contains($"dtmfsignal{signalIndex}"))
                {
                    signal = respBodyLines[$"dtmfsignal{signalIndex}"].ToString();
                    // Tracks the highest index seen: keys dtmfsignal1 to dtmfsignal4 give 4, even
                    // if some of their values are empty.
                    if (_dtmfSignalsMaxCount < signalIndex)
                        _dtmfSignalsMaxCount = signalIndex; // Получен последний доступный индекс
                }

                bool? breakCall = null;
                if (respBodyLines.Contains($"dtmfbreakcall{signalIndex}"))
                {
                    breakCall = (respBodyLines[$"dtmfbreakcall{signalIndex}"].ToString() == "on");
                    // A single dtmfbreakcallN key marks BreakCall as settable for the whole
                    // device.
                    _canSetDtmfBreakCall = true;
                }

                // Slots with an empty signal produce no DtmfSignal, but they still count toward
                // _dtmfSignalsMaxCount and BreakCall support.
                if (string.IsNullOrEmpty(signal))
                    return null;

                // Device suffixes start at 1 and ActionIndex at 0, so dtmfsignal3 becomes
                // ActionIndex 2.
                return new DtmfSignal() { ActionIndex = signalIndex - 1, Signal = signal, BreakCall = breakCall };
            });
        }

        /// <summary>
        /// Добавление к строке запроса составных параметров (для задания настроек SIP-клиентов), переданных в объекте.
        /// </summary>
        private void FillSetAccountOptionsRequest(List<SipAccountOptions> options, ref string requestStr)
        {
            for (int i = 0; i < options.Count; i++)
            {
                var accIndex = i + 1;
                var opt = options[i];
                // A skipped null entry still uses up its index, so later accounts keep their
                // positions.
                if (opt == null)
                    continue;

                requestStr += $"&AccountEnable{accIndex}={(opt.IsAccountEnabled ? "on" : "off")}";
                // A null DisplayName is sent as an empty value.
                requestStr += $"&AccName{accIndex}={ToEscapedString(opt.DisplayName ?? string.Empty)}";
                requestStr += $"&AccNumber{accIndex}={opt.Login}";
                requestStr += $"&AccUser{accIndex}={opt.AuthLogin}";
                // A null Password leaves AccPassword out of the request.
                if (opt.Password != null)
                {
                    requestStr += $"&AccPassword{accIndex}={ToEscapedString(opt.Password)}";
                }

                requestStr += $"&AccPort{accIndex}={opt.ClientSipPort}";
                requestStr += $"&ServerEnable{accIndex}={(opt.IsRegistrationEnabled ? "on" : "off")}";
                requestStr += $"&RegServerDhcp{accIndex}={(opt.IsGetRegServerByDhcpEnabled ? "on" : "off")}";
                requestStr += $"&RegServerUrl{accIndex}={opt.RegServerUrl}";
                requestStr += $"&RegServerPort{accIndex}={opt.RegServerPort}";
                requestStr += $"&SipServerUrl{accIndex}={opt.SipServerUrl}";
                requestStr += $"&SipServerPort{accIndex}={opt.SipServerPort}";
                requestStr += $"&NatEnable{accIndex}={(opt.IsStunEnabled ? "on" : "off")}";
                requestStr += $"&StunUrl{accIndex}={opt.StunServerUrl}";
                requestStr += $"&StunPort{accIndex}={opt.StunServerPort}";
                requestStr += $"&ProxyDhcp{accIndex}={(opt.IsGetProxyServerByDhcpEnabled ? "on" : "off")}";
                requestStr += $"&ProxyServerUrl{accIndex}={opt.ProxyServerUrl}";
                requestStr += $"&ProxyServerPort{accIndex}={opt.ProxyServerPort}";

                // Undefined is left out because ToString throws for it.
                if (opt.StreamType != SipAccountOptions.CallStreamType.Undefined)
                {
                    requestStr += $"&StreamType{accIndex}={ToString(opt.StreamType)}";
                }

                if (opt.Callees != null)
                {
                    // Заполняем список контактов до 5-ти.
                    SipAccountOptions.Callee[] callees = new SipAccountOptions.Callee[calleesMaxCount];
                    // All five slots are always written: a list of two contacts sends them as 1
                    // and 2, and default Callee objects as 3 to 5; contacts after the fifth are
                    // dropped.
                    for (int j = 0; j < calleesMaxCount; j++)
                    {
                        if (j < opt.Callees.Count)
                        {
                            callees[j] = opt.Callees[j];
                        }
                        else
                        {
                            callees[j] = new SipAccountOptions.Callee();
                        }
                    }

                    for (int j = 0; j < callees.Length; j++)
                    {
                        var calleeNumber = callees[j].Phone;
                        var calleeIsEnabled = callees[j].IsEnabled;
                        requestStr += $"&Acc{accIndex}ContactNumber{j + 1}={ToEscapedString(calleeNumber)}";
                        // A contact is sent as on only if it is enabled and has a number, so an
                        // enabled contact with an empty number is sent as off.
                        requestStr += $"&Acc{accIndex}ContactEnable{j + 1}={((calleeIsEnabled && !string.IsNullOrEmpty(calleeNumber)) ? "on" : "off")}";
                    }
                }
            }
        }

        /// <summary>
        /// Добавление к строке запроса составных параметров (для задания настроек передачи DTMF-сигналов), переданных в объекте.
        /// </summary>
        private void FillSetDtmfOptionsRequest(List<DtmfSignal> signals, ref string requestStr)
        {
            // The request lists every index the device reported, not only the signals passed; with
            // a count of 0 the array is empty and no DTMF parameters are added.
            DtmfSignal[] signalsArr = new DtmfSignal[_dtmfSignalsMaxCount];

            // Инициализируем массив по количеству сигналов, поддерживаемых устройством.
            for (int i = 0; i < _dtmfSignalsMaxCount; i++)
            {
                // Placeholders carry only their ActionIndex, so any index the caller didn't pass
                // is sent with the placeholder's values.
                signalsArr[i] = new DtmfSignal() { ActionIndex = i };
            }

            // Добавляем в массив заранее указанные сигналы, нужное устройству имя параметра запроса
            // формируется по индексу ActionIndex текущего элемента массива далее по коду.
            foreach (var item in signals)
            {
                if (item.ActionIndex < _dtmfSignalsMaxCount)
                {
                    // Passed signals replace placeholders by ActionIndex; signals at or beyond the
                    // device count are dropped, and a later duplicate index overwrites an earlier
                    // one.
                    signalsArr[item.ActionIndex] = item;
                }
            }

            // Формируем список параметров запроса.
            for (int i = 0; i < signalsArr.Length; i++)
            {
                var signalItem = signalsArr[i];
                var actionIndex = signalItem.ActionIndex + 1; // actionIndex для параметров запроса устройства начинается с единицы.

                // For example, with a count of 4 and one signal {ActionIndex 1, "123"}, this
                // writes DtmfSignal1 to DtmfSignal4, with DtmfSignal2 holding the escaped "123".
                requestStr += $"&DtmfSignal{actionIndex}={ToEscapedString(signalItem.Signal)}";
                // A null BreakCall is omitted, so DtmfBreakCall keys are sent only for signals
                // that carry a value.
                if (signalItem.BreakCall != null)
                {
                    requestStr += $"&DtmfBreakCall{actionIndex}={((bool)signalItem.BreakCall ? "on" : "off")}";
                }
            }
        }

        /// <summary>
        /// Преобразование StreamType в значение для передачи на устройство.
        /// </summary>
        private string ToString(SipAccountOptions.CallStreamType streamType)
        {
            switch (streamType)
            {
                case SipAccountOptions.CallStreamType.Main:
                    return "main";

                case SipAccountOptions.CallStreamType.Alternative:
                    return "sub";

                case SipAccountOptions.CallStreamType.AudioOnly:
                    return "audio";

                default:
                    // Undefined and any other value end up here; FillSetAccountOptionsRequest
                    // filters out Undefined before calling.
                    throw new EnumValueIsUnexpectedException<SipAccountOptions.CallStreamType>(streamType);
            }
        }

        /// <summary>
        /// Преобразование строкового значения StreamType в enum.
        /// </summary>
        private SipAccountOptions.CallStreamType FromString(string streamType)
        {
            switch (streamType)
            {
                case "main":
                    return SipAccountOptions.CallStreamType.Main;

                case "sub":
                    return SipAccountOptions.CallStreamType.Alternative;

                case "audio":
                    return SipAccountOptions.CallStreamType.AudioOnly;

                default:
                    // Matching is case-sensitive, so "Main" or any unknown text gives Undefined
                    // rather than an error.
                    return SipAccountOptions.CallStreamType.Undefined;
            }
        }
        #endregion
    }
}
