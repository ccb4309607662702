/*
 * Plain data record for one selectable list entry: ids, selection and authorization flags, code
 * and display name.
 */
namespace Receiving
{
    public class ListItem
    {
        public int Id { get; set; }
        public string GuidID { get; set; }
        public bool Selected { get; set; }
        public bool IsAuthorized { get; set; }
        public string Code { get; set; }
        public string VisibleName { get; set; }
    }

}
