// Stands in for the missing framework: what the host knows of every form's data class.
using System.Collections.Generic;

namespace FireFormInterfaces
{
    public interface IId
    {
        long Id { get; set; }
    }

    public interface IFireFormPayer { }

    public interface IFireFormRecipient { }

    /// <summary>One failed rule: its message and the fields it marks.</summary>
    public class FormValidationResult
    {
        public string Message { get; set; }
        public string[] FieldNames { get; set; }
    }

    public interface IFormValidation
    {
        /// <summary>Runs the form's rules; returns each failed rule, none when the form is sound.</summary>
        List<FormValidationResult> Validate();
    }
}
