using System.Linq;

namespace Alvatec.InfiniteRunway
{
    /// <summary>
    /// The HUD's controls by name, as the game page finds them: in its panels (the instruments,
    /// the button rows, the replay panel and the in-game menu).
    /// </summary>
    public partial class Hud2
    {
        /// <summary>
        /// The HUD's instruments as one control (a wait dialog fades them).
        /// </summary>
        public UIControl HudControl => hudPanelsContainer;

        private ContainerControl[] Panels => new ContainerControl[] { hudPanelsContainer, buttonsCanvas, replayPanel, controlsPanel };

        public UIControl getControl(string name)
        {
            return Panels.Select(panel => panel.FindControl(name)).FirstOrDefault(control => control != null);
        }

        public T getControl<T>(string name) where T : UIControl
        {
            return getControl(name) as T;
        }

        /// <summary>
        /// The HUD's focused control, if it has it.
        /// </summary>
        public UIControl getSelectedControl()
        {
            var focused = UIControl.FocusedControl;
            return focused != null && getControl(focused.Name) == focused ? focused : null;
        }
    }
}
