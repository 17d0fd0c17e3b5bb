/*
 * Holds three settable options; copyResponse starts true, forceUpdate false and userList null.
 */
namespace ZaltaLio.Desktop.Model
{
    public class ApplicationParameters
    {
        public bool forceUpdate
        {
            get; set;
        }

        public string userList
        {
            get; set;
        }

        public bool copyResponse
        {
            get; set;
        } = true;
    }
}
