/*
 * Shared enums for docking controls and for dialog outcomes.
 */
namespace LANNETEC
{
    #region Enums


    public enum DockStyle
    {
        None,
        Top,
        Left,
        Bottom,
        Right,
        Fill,
    }

    #endregion

}

namespace LANNETEC.OGUI
{
    #region Enums

    /// <summary>
    /// Negative and zero values mean declined, and positive values mean accepted.
    /// </summary>
    public enum DialogResult
    {
        No = -1,
        Cancel = 0,
        Yes = +1,
        OK = +2,
    }

    #endregion
}
