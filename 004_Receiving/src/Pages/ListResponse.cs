using Rg.Plugins.Popup.Pages;

namespace Receiving.Pages
{
    /// <summary>
    /// Popup base that passes the chosen list entry back to its opener through ReturnListResponse,
    /// which subclasses override.
    /// </summary>
    public class ListResponse : PopupPage
    {
        protected virtual void ReturnListResponse(ListItem itemSelected)
        {
            // No concrete implementation here, actual implementation are inherited from extended classes.
        }
        public void SetListResponse(ListItem itemSelected)
        {
            this.ReturnListResponse(itemSelected);
        }
    }
}
