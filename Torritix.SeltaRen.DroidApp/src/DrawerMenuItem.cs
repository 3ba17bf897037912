/*
 * Describes one drawer entry: the text shown for it and which kind of action it stands for.
 */
namespace Torritix.SeltaRen.DroidApp
{
    class DrawerMenuItem
    {
        public DrawerMenuItem()
        {
        }

        public string MenuAction { get; set; }

        public MenuType ActionType { get; set; }

        public enum MenuType
        {
            ListedPc = 0,
            EnrollAction = 1,
            ResetPinAction = 2,
            AboutAction = 3
        }
    }
}
