/*
 * Holds two objects and shows them as their texts joined by " <-> ".
 */
namespace ManagementPanel.Dialogs
{
    public class BindedPair
    {
        public object First { get; set; }
        public object Second { get; set; }

        public override string ToString()
        {
            return First.ToString() + " <-> " + Second.ToString();
        }
    }
}
