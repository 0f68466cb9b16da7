// Stands in for the missing framework: the attributes by which the host finds a plug-in's classes.
using System;

namespace FireFormInterfaces
{
    [AttributeUsage(AttributeTargets.Class)]
    public class FormTypeAttribute : Attribute
    {
        public FormTypeAttribute(string formType) { FormType = formType; }
        public string FormType { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class FormYearAttribute : Attribute
    {
        public FormYearAttribute(short year) { Year = year; }
        public short Year { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class PrintAttribute : Attribute
    {
        public PrintAttribute(string templateName) { TemplateName = templateName; }
        public string TemplateName { get; }
    }
}
