using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Resources;

/** \defgroup DifferentPublishExceptions Исключения для различних вариантов печати и обмена
 *
 * \ingroup Solution
 * \ingroup BasicExceptionsHandling
*/

//! \ingroup DifferentPublishExceptions
//! Перечень возможных вариантов печати и обмена данными
/*!
  Перечисляет варианты печати и обмена данными, которые поддерживаются информационной системой
*/
namespace Peldatro.DifferentPublishExceptions
{
  /// <summary>
  /// PrintAndShow comes first, so it is the default value; reordering the members changes that
  /// default.
  /// </summary>
  public enum PublishVariants
  {
    //! Печать и показ/обмен
    PrintAndShow,

    //! Только печать
    Print,

    //! только показ/обмен
    Show,

    //! Variants that the exceptions of the other libraries set; publishers read the name
    AddToILogger, AllExceptType, AloneWithInner, Any, Anyway, BD, Both, CONSOLE_SHOW_CONTROLLED,
    ConsoleInfo, Critical, DebugReleaseError, Default, DisplayError, DisplayMessage, ERFullDebugText,
    Email, ErrorMessage, Exception, FailureAudit, Fatal, FilePublish, FinishTask, Global, GuiAndLogPublish,
    HelpLinkAndUserMessageOtherwiseLogMessageAndShowErrorDialog, IgnoreSendData, Internal, LOCAL_LOG,
    Log, LogAndMessage, LogError, LogWarn, LogYes, ManualPublish, Max, Message, NoOut, None, NotPublish,
    ONLINE_IAM_LOG, OnlyDebug, OnlyExceptions, OnlyFile, OnlyGUIOrConsole, OnlyLocal, OnlyLogError,
    OnlyPublish, OnlyPublishDePersonam, OnlyTechnical, OnlyToLog, OnlyToMonitoring, OperationNotSupported,
    Original, Peer, Popup, ProgramBlocking, Publish, PublishAndThrow, PublishFrmEvent, PublishOnlyToServer,
    PublishToLogging, Runtime, RussA, SendInfo, SendJSONException, SendMdd, ShowMessageBox, ShowOnlyFirstExceptionAfterTime,
    Silently, SoundCardAsyncPublish, Suppress, Switch, Warning, Web, WriteExceptionEventLog, WriteMessage,
    alert, deleteAll, fromErrorHandler, noReset, notExcMessageWindow, onlyOnce, onlyToConsole, publishAll,
    rethrow, user_mode
  }	
}
