using System.Windows.Forms;

namespace eQSLMaster
{
    /// <summary>
    /// Picks a month and a year. Without a calendar drop-down the up/down arrows step the part of
    /// the date under the cursor; the owner sets the format.
    /// </summary>
    public class DateTimePickerYearMonth : DateTimePicker
    {
        public DateTimePickerYearMonth()
        {
            ShowUpDown = true;
        }
    }
}
