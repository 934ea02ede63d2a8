/*
 * Lists the menu kinds and the contract for a menu that opens with a UI payload and closes.
 */
namespace HHH
{
    public enum Menu
    {
        Main,
        Debug,
        HUD,
        Pause,
        Interaction,
        Avatar
    }
    public interface IMenu
    {
        public void Open(UIPayload data);
        public void Close();
    }
}
