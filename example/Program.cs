using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using FireFormCode;
using FireFormInterfaces;

// Plays the host program: finds the plug-in's class for a job by its attributes, reads the records
// as the form's data class and calls the plug-in.
namespace Example
{
    public static class Program
    {
        private static readonly Assembly Plugin = typeof(RalriTo.Forms2022.FormFields).Assembly;

        public static int Main(string[] args)
        {
            if (args.Length >= 5 && args[0] == "pdf")
            {
                using (Stream pdf = FindPrinter(args[1], args[2]).PrintToPDF(ReadRecords(args[1], args[3]), Parameters(args, 5)))
                using (FileStream output = File.Create(args[4]))
                {
                    pdf.CopyTo(output);
                }
                Console.WriteLine("Wrote " + args[4]);
                return 0;
            }
            if (args.Length >= 4 && args[0] == "print")
            {
                FindPrinter(args[1], args[2]).Print(ReadRecords(args[1], args[3]), Parameters(args, 4));
                Console.WriteLine("Sent to the printer: " + Render.SpoolFolder);
                return 0;
            }
            if (args.Length == 2 && args[0] == "validate")
            {
                foreach (object record in ReadRecords("W-2C", args[1]))
                {
                    List<FormValidationResult> failed = ((IFormValidation)record).Validate();
                    Console.WriteLine("Record " + ((IId)record).Id + (failed.Count == 0 ? ": passes every rule" : ": " + failed.Count + " failed rule(s)"));
                    foreach (FormValidationResult result in failed)
                    {
                        Console.WriteLine("  " + result.Message + " [" + string.Join(", ", result.FieldNames) + "]");
                    }
                }
                return 0;
            }
            Console.Error.WriteLine("usage: pdf <form type> <template name> <records.json> <out.pdf> [FormKind] [PrintType] [draft]");
            Console.Error.WriteLine("       print <form type> <template name> <records.json> [FormKind] [PrintType] [draft] [x y width height]");
            Console.Error.WriteLine("       validate <W-2C records.json>");
            return 2;
        }

        public static IPrint FindPrinter(string formType, string templateName)
        {
            Type printer = Plugin.GetTypes().Single(t => t.GetCustomAttribute<FormTypeAttribute>()?.FormType == formType
                && t.GetCustomAttribute<FormYearAttribute>()?.Year == 2022
                && t.GetCustomAttribute<PrintAttribute>()?.TemplateName == templateName);
            return (IPrint)Activator.CreateInstance(printer);
        }

        /// <summary>The records as the form's data class: 1099-Q is RalriTo.Forms2022._1099_Q, W-2G is W_2G.</summary>
        public static List<object> ReadRecords(string formType, string path)
        {
            Type data = Plugin.GetType("RalriTo.Forms2022." + (char.IsDigit(formType[0]) ? "_" : "") + formType.Replace('-', '_'), true);
            IList records = (IList)JsonSerializer.Deserialize(File.ReadAllText(path), typeof(List<>).MakeGenericType(data));
            return records.Cast<object>().ToList();
        }

        /// <summary>[FormKind] [PrintType] [draft] [x y width height], from args[start] on.</summary>
        private static PrintParameters Parameters(string[] args, int start)
        {
            List<string> rest = args.Skip(start).ToList();
            PrintParameters parameters = new PrintParameters();
            if (rest.Count > 0) parameters.FormKind = Enum.Parse<PrintParameters.FormKindEnum>(rest[0]);
            if (rest.Count > 1) parameters.PrintType = Enum.Parse<PrintParameters.PrintTypeEnum>(rest[1]);
            parameters.IsDraft = rest.Count > 2 && rest[2] == "draft";
            if (rest.Count > 6)
            {
                float[] numbers = rest.Skip(3).Take(4).Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
                parameters.PrePrintedOffset = new PointF(numbers[0], numbers[1]);
                parameters.PrePrintedSizeOffset = new SizeF(numbers[2], numbers[3]);
            }
            return parameters;
        }
    }
}
