/*
 * Declares one method that returns a status bar height as an integer.
 */
namespace PelsaVo
{
    public interface IStatusBar
    {
        int GetHeight();
    }
}
