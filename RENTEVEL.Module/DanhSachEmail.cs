/*
 * Holds one email address and a flag for sending to the customer; being non-persistent, it is
 * never stored.
 */
using DevExpress.ExpressApp.DC;
using DevExpress.Xpo;
using System;

namespace RENTEVEL.Module
{
    [XafDisplayName("Thêm Email")]
    [NonPersistent]
    public class DanhSachEmail
    {

        public DanhSachEmail()
        {

        }
        [XafDisplayName("Nhập vào Email")]
        public String Email { get; set; }

        [XafDisplayName("Gửi cho khách hàng")]
        public Boolean GuiChoKhachHang { get; set; }
    }
}
