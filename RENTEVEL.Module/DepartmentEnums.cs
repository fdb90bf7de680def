/*
 * Declares the enumerations that business objects use for choice fields, each member carrying the
 * caption, and sometimes the icon, that XAF shows in the UI. Underlying values follow declaration
 * order starting at 0, so reordering members changes the value each member has.
 */
namespace RENTEVEL.Module
{
    using DevExpress.ExpressApp.DC;
    using DevExpress.Persistent.Base;

    public enum LoaiDieuChinh
    {
        [XafDisplayName("Tăng")]
        Tang,
        [XafDisplayName("Giảm")]
        Giam
    }

    public enum PhanLoaiTangCa
    {
        [XafDisplayName("Thường")]
        NgayThuong,
        [XafDisplayName("Ngày nghỉ")]
        NgayNghi,
        [XafDisplayName("Ngày lễ")]
        NgayLe
    }

    public enum PhanLoaiThoiTiet
    {
        [XafDisplayName("Nhiệt độ")]
        NhietDo,
        [XafDisplayName("Độ ẩm")]
        DoAm,
        [XafDisplayName("Ánh sáng")]
        AnhSang
    }

    /// <summary>
    /// Members run from worst to best (0 to 3), so numeric comparisons follow the quality order.
    /// </summary>
    public enum Quality
    {
        [XafDisplayName("Hàng loại"), ImageName("remove")]
        Bad,
        [XafDisplayName("Chất lượng thấp"), ImageName("State_Priority_Low")]
        Low,
        [XafDisplayName("Chất lượng trung bình"), ImageName("State_Priority_Normal")]
        Normal,
        [XafDisplayName("Chất lượng cao"), ImageName("State_Priority_High")]
        High
    }

    /// <summary>
    /// Member names are priority levels while captions are frequencies: Low is monthly, Normal
    /// weekly, High daily and Other anything else.
    /// </summary>
    public enum TanSuatCongViec
    {
        [XafDisplayName("Hàng tháng"), ImageName("State_Priority_Low")]
        Low,
        [XafDisplayName("Hàng tuần"), ImageName("State_Priority_Normal")]
        Normal,
        [XafDisplayName("Hàng ngày"), ImageName("State_Priority_High")]
        High,
        [XafDisplayName("Khác"), ImageName("Action_Grant")]
        Other
    }

    public enum TrangThaiRaVaoCongTy
    {
        [XafDisplayName("Vào")]
        In,
        [XafDisplayName("Ra")]
        Out
    }
}
