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
    Show					     
  }	
}
