// Stand-in for the control library's number box (NumericUpDownWithoutNull). Written from
// PlutoManager's calls.
using System.Windows.Forms;

namespace Nova.Control
{
    /// <summary>A number box that never keeps an empty text.</summary>
    public class NumericUpDownWithoutNull : NumericUpDown
    {
        /// <summary>
        /// For every such box: true, a box emptied by the user takes its Minimum; false, it takes
        /// back its previous value.
        /// </summary>
        public static bool IsDeleteToNull;

        /// <summary>Fills an emptied box before the usual check of its text.</summary>
        protected override void ValidateEditText()
        {
            if (string.IsNullOrEmpty(Text))
            {
                if (IsDeleteToNull)
                {
                    Value = Minimum;
                }
                UpdateEditText();
                return;
            }
            base.ValidateEditText();
        }
    }
}
