// Stands in for the missing framework: one interface per 2022 form.
namespace FireFormInterfaces.Forms2022
{
    public interface I_1099_Q { }
}
