using System.Collections.Generic;

namespace Camera_Control_Common
{
    /// <summary>
    /// How the buttons of a joystick are laid out: Id 0 is the default six-button layout,
    /// Id 1 the layout in which key n + 8 drives the second camera.
    /// </summary>
    public class JoystickButtonsLayout
    {
        public int Id { get; }
        public int Rows { get; }
        public int Columns { get; }

        private JoystickButtonsLayout(int id, int rows, int columns)
        {
            Id = id;
            Rows = rows;
            Columns = columns;
        }

        public static IEnumerable<JoystickButtonsLayout> GetButtonLayouts()
        {
            return new List<JoystickButtonsLayout>
            {
                new JoystickButtonsLayout(0, 2, 3),
                new JoystickButtonsLayout(1, 2, 8)
            };
        }

        public override string ToString()
        {
            return "#" + Id + " (" + Rows + " x " + Columns + ")";
        }
    }
}
