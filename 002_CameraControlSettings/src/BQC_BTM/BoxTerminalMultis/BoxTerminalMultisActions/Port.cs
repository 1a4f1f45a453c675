/*
 * Wraps a port number that never changes after construction; ItemDesc and ToString both give it as
 * decimal text, so 3 displays as "3".
 */
namespace Camera_Control.BQC_BTM.BoxTerminalMultis.BoxTerminalMultisActions
{
    internal class Port
    {
        private int number;

        public Port(int number)
        {
            this.number = number;
        }

        public int Number
        {
            get { return number; }
        }

        public string ItemDesc
        {
            get { return number.ToString(); }
        }

        public override string ToString()
        {
            return ItemDesc;
        }
    }
}
