// Stand-in for the third-party GMDatePicker date control, which no package registry serves.
// WebHelper knows it only by its type name and its string property DateString; this is a
// plain TextBox whose text is that value, so it renders and posts back as a TextBox does.
using System.Web.UI.WebControls;

namespace Stubs
{
    public class GMDatePicker : TextBox
    {
        public string DateString
        {
            get { return Text; }
            set { Text = value; }
        }
    }
}
