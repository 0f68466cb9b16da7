// Stands in for the missing framework: one interface per 2022 form.
namespace FireFormInterfaces.Forms2022
{
    public interface IW_2G { }
    public interface IW_2C { }
    public interface I_5498_SA { }
    public interface I_1099_G { }
    public interface I_1099_SA { }
    public interface I_5498 { }
    public interface I_1099_A { }
    public interface I_1098_E { }
    public interface I_1099_Q { }
    public interface I_1099_PATR { }
    public interface I_1099_CAP { }
    public interface I_5498_ESA { }
    public interface I_1099_LTC { }
}
