// Stands in for the missing framework: one interface per 2022 form.
using System;

namespace FireFormInterfaces.Forms2022
{
    /// <summary>Form 3921 (2022): what its database operations read and write.</summary>
    public interface I_3921
    {
        long Id { get; set; }
        bool? VOID_ { get; set; }
        bool? CORRECTED_ { get; set; }
        string TRANSFERORS_Name1_ { get; set; }
        string TRANSFERORS_address_1_ { get; set; }
        string TRANSFERORS_address_2_ { get; set; }
        string TRANSFERORS_city_ { get; set; }
        string TRANSFERORS_state_ { get; set; }
        string TRANSFERORS_country_code_ { get; set; }
        string TRANSFERORS_ZIP_code_ { get; set; }
        string TRANSFERORS_telephone_number_ { get; set; }
        string TRANSFERORS_phone_ { get; set; }
        string TRANSFERORS_email_ { get; set; }
        string TRANSFERORS_TIN_ { get; set; }
        string EMPLOYEES_TIN_ { get; set; }
        string EMPLOYEES_Name1_ { get; set; }
        string EMPLOYEES_Name2_ { get; set; }
        string EMPLOYEES_address_1_ { get; set; }
        string EMPLOYEES_city_ { get; set; }
        string EMPLOYEES_state_ { get; set; }
        string EMPLOYEES_country_ { get; set; }
        string EMPLOYEES_ZIP_ { get; set; }
        string EMPLOYEES_phone_ { get; set; }
        string EMPLOYEES_email_ { get; set; }
        string Account_number_ { get; set; }
        DateTime? Date_option_granted_ { get; set; }
        DateTime? Date_option_exercised_ { get; set; }
        decimal? Exercise_price_PerShare_ { get; set; }
        decimal? FMV_PerShare_exercise_date_ { get; set; }
        string No_shares_transferred_ { get; set; }
        string Other_than_transferor_info_ { get; set; }
    }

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
