/*
 * Defines one exception type per Windows multimedia MMSYSERR_ result name, plus one for a missing
 * parent window, all deriving from BaseApplicationException of the Exception Management
 * Application Block. Every class follows the same pattern: a parameterless constructor and a
 * wrapping constructor that both pass a fixed message from the ErrorMessages member of the same
 * name, and a protected serialization constructor. The classes form no hierarchy among themselves,
 * so each must be caught by its own type or through BaseApplicationException. Message wording is
 * changed in ErrorMessages, not here.
 */
using System;
using System.Runtime.Serialization;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.WaveWrapper
{
  /// <summary>
  /// MMSYSERR_ALLOCATED
  /// Специфицированный ресурс уже используется
  /// </summary>
  [Serializable]
  public class MMSYSERR_ALLOCATED_EXCEPTION : BaseApplicationException
  {
    /// <summary>
    /// The message is fixed to ErrorMessages.MMSYSERR_ALLOCATED_EXCEPTION; no constructor accepts
    /// custom text, so a throw site cannot add its own wording.
    /// </summary>
    public MMSYSERR_ALLOCATED_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_ALLOCATED_EXCEPTION) {}

    /// <summary>
    /// Keeps the lower-level failure as InnerException while still showing the fixed message, so
    /// the original cause and its stack trace stay visible in logs.
    /// </summary>
    public MMSYSERR_ALLOCATED_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_ALLOCATED_EXCEPTION, inner) {}

    /// <summary>
    /// Deserializing a [Serializable] exception calls this (SerializationInfo, StreamingContext)
    /// constructor; without it, passing the exception across a serialization boundary fails.
    /// </summary>
    protected MMSYSERR_ALLOCATED_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_BADDB
  /// Испорчена секция реестра установок Windows
  /// </summary>
  [Serializable]
  public class MMSYSERR_BADDB_EXCEPTION : BaseApplicationException
  {
    /// <summary>
    /// The message key must exist in ErrorMessages under exactly this name, or the class does not
    /// compile.
    /// </summary>
    public MMSYSERR_BADDB_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_BADDB_EXCEPTION) {}

    /// <summary>
    /// Use this overload when rethrowing a caught exception, so the caught one survives inside
    /// InnerException.
    /// </summary>
    public MMSYSERR_BADDB_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_BADDB_EXCEPTION, inner) {}

    protected MMSYSERR_BADDB_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_BADDEVICEID
  /// Ошибка указания устройства
  /// </summary>
  [Serializable]
  public class MMSYSERR_BADDEVICEID_EXCEPTION : BaseApplicationException
  {
    /// <summary>
    /// Both public constructors share one message, so the text alone cannot tell which device ID
    /// was rejected; a caller that needs the ID must record it separately.
    /// </summary>
    public MMSYSERR_BADDEVICEID_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_BADDEVICEID_EXCEPTION) {}

    public MMSYSERR_BADDEVICEID_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_BADDEVICEID_EXCEPTION, inner) {}

    protected MMSYSERR_BADDEVICEID_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }
  
  /// <summary>
  /// MMSYSERR_BADERRNUM
  /// Номер ошибки неопределен
  /// </summary>
  [Serializable]
  public class MMSYSERR_BADERRNUM_EXCEPTION : BaseApplicationException
  {
    /// <summary>
    /// Carries no numeric code of its own; only the type tells a handler which result was met.
    /// </summary>
    public MMSYSERR_BADERRNUM_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_BADERRNUM_EXCEPTION) {}

    public MMSYSERR_BADERRNUM_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_BADERRNUM_EXCEPTION, inner) {}

    protected MMSYSERR_BADERRNUM_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_DELETEERROR
  /// Ошибка при удалении ключа из реестра
  /// </summary>
  [Serializable]
  public class MMSYSERR_DELETEERROR_EXCEPTION : BaseApplicationException
  {
    /// <summary>
    /// The parameterless form suits a throw at the point of detection, where there is no lower
    /// exception to wrap.
    /// </summary>
    public MMSYSERR_DELETEERROR_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_DELETEERROR_EXCEPTION) {}

    public MMSYSERR_DELETEERROR_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_DELETEERROR_EXCEPTION, inner) {}

    protected MMSYSERR_DELETEERROR_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_ERROR
  /// Неопределенная ошибка устройства
  /// </summary>
  [Serializable]
  public class MMSYSERR_ERROR_EXCEPTION : BaseApplicationException
  {
    /// <summary>
    /// Catching this type does not catch the more specific ones here, since every class derives
    /// directly from BaseApplicationException rather than from this one.
    /// </summary>
    public MMSYSERR_ERROR_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_ERROR_EXCEPTION) {}

    public MMSYSERR_ERROR_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_ERROR_EXCEPTION, inner) {}

    protected MMSYSERR_ERROR_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_HANDLEBUSY
  /// Handle занят другой задачей
  /// </summary>
  [Serializable]
  public class MMSYSERR_HANDLEBUSY_EXCEPTION : BaseApplicationException
  {
    /// <summary>
    /// Uses the message key MMSYSERR_HANDLEBUSY_EXCEPTION; the pattern is otherwise identical to
    /// its siblings.
    /// </summary>
    public MMSYSERR_HANDLEBUSY_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_HANDLEBUSY_EXCEPTION) {}

    public MMSYSERR_HANDLEBUSY_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_HANDLEBUSY_EXCEPTION, inner) {}

    protected MMSYSERR_HANDLEBUSY_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_INVALFLAG
  /// Ошибка в одном из флагов
  /// </summary>
  [Serializable]
  public class MMSYSERR_INVALFLAG_EXCEPTION : BaseApplicationException
  {
    public MMSYSERR_INVALFLAG_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_INVALFLAG_EXCEPTION) {}

    public MMSYSERR_INVALFLAG_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_INVALFLAG_EXCEPTION, inner) {}

    /// <summary>
    /// Protected, so only subclasses and the serialization machinery, which reaches it by
    /// reflection, can call it.
    /// </summary>
    protected MMSYSERR_INVALFLAG_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_INVALHANDLE
  /// Указанный handle устройства нецелый
  /// </summary>
  [Serializable]
  public class MMSYSERR_INVALHANDLE_EXCEPTION : BaseApplicationException
  {
    /// <summary>
    /// A catch block that wants both this and MMSYSERR_INVALPARAM_EXCEPTION has to name each type,
    /// because they share no common base except BaseApplicationException.
    /// </summary>
    public MMSYSERR_INVALHANDLE_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_INVALHANDLE_EXCEPTION) {}

    public MMSYSERR_INVALHANDLE_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_INVALHANDLE_EXCEPTION, inner) {}

    protected MMSYSERR_INVALHANDLE_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_INVALIDALIAS
  /// Неопределенное псевдоимя устройства в секции [Alias] файла WINMM.INI
  /// </summary>
  [Serializable]
  public class MMSYSERR_INVALIDALIAS_EXCEPTION : BaseApplicationException
  {
    /// <summary>
    /// The message comes from ErrorMessages.MMSYSERR_INVALIDALIAS_EXCEPTION; the type adds no
    /// members beyond its three constructors.
    /// </summary>
    public MMSYSERR_INVALIDALIAS_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_INVALIDALIAS_EXCEPTION) {}

    public MMSYSERR_INVALIDALIAS_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_INVALIDALIAS_EXCEPTION, inner) {}

    protected MMSYSERR_INVALIDALIAS_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_INVALPARAM
  /// Неверный параметр передан функции
  /// </summary>
  [Serializable]
  public class MMSYSERR_INVALPARAM_EXCEPTION : BaseApplicationException
  {
    public MMSYSERR_INVALPARAM_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_INVALPARAM_EXCEPTION) {}

    /// <summary>
    /// The wrapped exception is handed unchanged to the base constructor together with the fixed
    /// message.
    /// </summary>
    public MMSYSERR_INVALPARAM_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_INVALPARAM_EXCEPTION, inner) {}

    protected MMSYSERR_INVALPARAM_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_KEYNOTFOUND
  /// Ключ реестра, переданный в функцию, не был найден
  /// </summary>
  [Serializable]
  public class MMSYSERR_KEYNOTFOUND_EXCEPTION : BaseApplicationException
  {
    public MMSYSERR_KEYNOTFOUND_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_KEYNOTFOUND_EXCEPTION) {}

    /// <summary>
    /// Same wrapping pattern as the other types; the outer message stays constant whatever the
    /// inner exception says.
    /// </summary>
    public MMSYSERR_KEYNOTFOUND_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_KEYNOTFOUND_EXCEPTION, inner) {}

    protected MMSYSERR_KEYNOTFOUND_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_NODRIVER
  /// Нет драйвера для этого устройства
  /// </summary>
  [Serializable]
  public class MMSYSERR_NODRIVER_EXCEPTION : BaseApplicationException
  {
    /// <summary>
    /// Each public constructor resolves its message through ErrorMessages at the moment of
    /// construction, not once per type.
    /// </summary>
    public MMSYSERR_NODRIVER_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_NODRIVER_EXCEPTION) {}

    public MMSYSERR_NODRIVER_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_NODRIVER_EXCEPTION, inner) {}

    protected MMSYSERR_NODRIVER_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_NODRIVERCB
  /// Драйвер не настроен на обработку функций обратного вызова
  /// </summary>
  [Serializable]
  public class MMSYSERR_NODRIVERCB_EXCEPTION : BaseApplicationException
  {
    public MMSYSERR_NODRIVERCB_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_NODRIVERCB_EXCEPTION) {}

    public MMSYSERR_NODRIVERCB_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_NODRIVERCB_EXCEPTION, inner) {}

    /// <summary>
    /// Needed for the [Serializable] attribute to be usable on this type; the base restores message
    /// and inner exception from info.
    /// </summary>
    protected MMSYSERR_NODRIVERCB_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_NOMEM
  /// Недостаточно памяти
  /// </summary>
  [Serializable]
  public class MMSYSERR_NOMEM_EXCEPTION : BaseApplicationException
  {
    /// <summary>
    /// Fixed message from ErrorMessages.MMSYSERR_NOMEM_EXCEPTION; the constructor itself allocates
    /// nothing beyond the exception object.
    /// </summary>
    public MMSYSERR_NOMEM_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_NOMEM_EXCEPTION) {}

    public MMSYSERR_NOMEM_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_NOMEM_EXCEPTION, inner) {}

    protected MMSYSERR_NOMEM_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_NOTENABLED
  /// Драйвер запрещен или возникли аппаратные проблемы
  /// </summary>
  [Serializable]
  public class MMSYSERR_NOTENABLED_EXCEPTION : BaseApplicationException
  {
    /// <summary>
    /// Pattern identical to the other MMSYSERR_ types; only the message key differs.
    /// </summary>
    public MMSYSERR_NOTENABLED_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_NOTENABLED_EXCEPTION) {}

    public MMSYSERR_NOTENABLED_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_NOTENABLED_EXCEPTION, inner) {}

    protected MMSYSERR_NOTENABLED_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }
  
  /// <summary>
  /// MMSYSERR_NOTSUPPORTED
  /// Функция не поддерживается
  /// </summary>
  [Serializable]
  public class MMSYSERR_NOTSUPPORTED_EXCEPTION : BaseApplicationException
  {
    public MMSYSERR_NOTSUPPORTED_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_NOTSUPPORTED_EXCEPTION) {}

    /// <summary>
    /// Wraps an existing exception while keeping this type, so handlers can still select it by
    /// type.
    /// </summary>
    public MMSYSERR_NOTSUPPORTED_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_NOTSUPPORTED_EXCEPTION, inner) {}

    protected MMSYSERR_NOTSUPPORTED_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_READERROR
  /// Ошибка чтения секции реестра
  /// </summary>
  [Serializable]
  public class MMSYSERR_READERROR_EXCEPTION : BaseApplicationException
  {
    /// <summary>
    /// Message key MMSYSERR_READERROR_EXCEPTION; the neighbouring VALNOTFOUND and WRITEERROR types
    /// follow the same layout.
    /// </summary>
    public MMSYSERR_READERROR_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_READERROR_EXCEPTION) {}

    public MMSYSERR_READERROR_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_READERROR_EXCEPTION, inner) {}

    protected MMSYSERR_READERROR_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_UNKNOWN
  /// Неизвестная ошибка
  /// </summary>
  [Serializable]
  public class MMSYSERR_UNKNOWN_EXCEPTION : BaseApplicationException
  {
    public MMSYSERR_UNKNOWN_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_UNKNOWN_EXCEPTION) {}

    /// <summary>
    /// Lets an unrecognised lower-level failure be reported under this type while keeping the
    /// original exception attached.
    /// </summary>
    public MMSYSERR_UNKNOWN_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_UNKNOWN_EXCEPTION, inner) {}

    protected MMSYSERR_UNKNOWN_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_VALNOTFOUND
  /// Указанное имя значения не найдено в реестре
  /// </summary>
  [Serializable]
  public class MMSYSERR_VALNOTFOUND_EXCEPTION : BaseApplicationException
  {
    public MMSYSERR_VALNOTFOUND_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_VALNOTFOUND_EXCEPTION) {}

    /// <summary>
    /// The inner exception is optional in the sense that the parameterless overload exists for
    /// throws with no cause to attach.
    /// </summary>
    public MMSYSERR_VALNOTFOUND_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_VALNOTFOUND_EXCEPTION, inner) {}

    protected MMSYSERR_VALNOTFOUND_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// MMSYSERR_WRITEERROR
  /// Ошибка записи в секцию реестра
  /// </summary>
  [Serializable]
  public class MMSYSERR_WRITEERROR_EXCEPTION : BaseApplicationException
  {
    public MMSYSERR_WRITEERROR_EXCEPTION() :
      base(ErrorMessages.MMSYSERR_WRITEERROR_EXCEPTION) {}

    /// <summary>
    /// Uses ErrorMessages.MMSYSERR_WRITEERROR_EXCEPTION for the text, as the parameterless
    /// constructor above does.
    /// </summary>
    public MMSYSERR_WRITEERROR_EXCEPTION(Exception inner) :
      base(ErrorMessages.MMSYSERR_WRITEERROR_EXCEPTION, inner) {}

    protected MMSYSERR_WRITEERROR_EXCEPTION(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }

  /// <summary>
  /// Отсутствие родительского окна
  /// </summary>
  [Serializable]
  public class SoundDeviceParentMissingException : BaseApplicationException
  {
    /// <summary>
    /// Thrown by StaticDirectSoundPlayer.RemoveLink when Control.FromHandle finds no control for
    /// the stored parent handle; unlike the MMSYSERR_ types it reports an application-side
    /// condition.
    /// </summary>
    public SoundDeviceParentMissingException() :
      base(ErrorMessages.SoundDeviceParentMissingException) {}

    public SoundDeviceParentMissingException(Exception inner) :
      base(ErrorMessages.SoundDeviceParentMissingException, inner) {}

    /// <summary>
    /// Keeps this type deserializable like the rest of the file.
    /// </summary>
    protected SoundDeviceParentMissingException(SerializationInfo info, StreamingContext context) :
      base(info, context) {}
  }
}
