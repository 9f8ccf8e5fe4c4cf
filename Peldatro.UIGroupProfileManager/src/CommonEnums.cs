/*
 * Enumerations that name grid columns, sort keys and directions, filter comparisons, and
 * profile-navigation commands.
 */
namespace Peldatro.UIGroupProfileManager
{
    /// <summary>
    /// Name and Model match CellCollection indexes 0 and 1; profile cells follow from index 2.
    /// </summary>
    public enum ColumnType
    {
        Name = 0,
        Model = 1,
        Profile = 2
    }
    public enum SortingParameter
    {
        Title = 0,
        Address = 1,
        Model = 2,
        ProfileName = 3,
        CodecName = 4,
        Resolution = 5,
        FPS = 6
    }
    public enum SortDirection
    {
        /// <summary>
        /// The comparer returns 0 for None, so every pair of rows compares equal.
        /// </summary>
        Increase = 0,
        Decrease = 1,
        None = 2
    }
    public enum ComparisonSign
    {
        Include = 0,
        NotInclude = 1,
        Equal = 2,
        NotEqual = 3,
    }
    public enum SelectProfileCommand
    {
        First = 0,
        Last = 1,
        Next = 2,
        Prev = 3,
    }
}
