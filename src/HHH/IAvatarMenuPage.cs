/*
 * Contract for an avatar menu page that can be opened and closed.
 */
namespace HHH
{
    public interface IAvatarMenuPage
    {
        public void OpenPage();
        public void ClosePage();
    }
}
