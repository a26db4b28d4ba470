/*
 * Names the three selectable themes; Default comes first, so it has the underlying value zero.
 */
namespace Com.BribeRa.Mobile.Theme.Models
{
    public enum ThemeType
    {
        Default,
        BribeRaCorporate,
        BribeRaGreen
    }
}
