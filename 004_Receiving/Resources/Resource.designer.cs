// The ids of the resources under Resources, as aapt numbers them.
namespace Receiving
{
    public partial class Resource
    {
        public partial class Id
        {
            public const int btnCancelRequest2 = 0x7f080000;
            public const int btnSaveNewCategory = 0x7f080001;
            public const int txtCategory = 0x7f080002;
        }

        public partial class Layout
        {
            public const int add_edit_category_line = 0x7f030000;
        }

        public partial class String
        {
            public const int enter_valid_category = 0x7f0b0000;
        }
    }
}
