/*
 * Delegate signatures for profile-check, cell-click and column-sort notifications raised by the
 * grid's cells and headers.
 */
using System.Windows;

namespace Peldatro.UIGroupProfileManager
{
    public delegate void EnabledProfileCheckedHandle(string profileKey, int rowNumber);
    public delegate void CellClickHandle(int RowNumber);
    public delegate void SortCommandHandler(HeaderCell sender, SortDirection direction, SortingParameter parameter);
}
