/*
 * Dispatches on the first argument and returns 0 on success, 1 when a database operation fails and
 * 2 after printing usage. The pdf and print commands get their printer from FindPrinter, and db
 * gets its operations from FindDataOperations. Both search the plug-in's types by attributes and
 * create the single match with its parameterless constructor. ReadRecords turns a JSON array into
 * instances of the class that DataClass derives from the form type. Parameters turns the trailing
 * arguments into PrintParameters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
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
        /// <summary>
        /// Every type lookup below searches only this assembly, the one that defines
        /// RalriTo.Forms2022.FormFields.
        /// </summary>
        private static readonly Assembly Plugin = typeof(RalriTo.Forms2022.FormFields).Assembly;

        public static int Main(string[] args)
        {
            if (args.Length >= 5 && args[0] == "pdf")
            {
                // Options start at args[5] because args[4] is the output path; the stream that
                // PrintToPDF returns is copied into the file and then disposed by the using.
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
                // There is no output path here, so options start at args[4].
                FindPrinter(args[1], args[2]).Print(ReadRecords(args[1], args[3]), Parameters(args, 4));
                Console.WriteLine("Sent to the printer: " + Render.SpoolFolder);
                return 0;
            }
            if (args.Length == 2 && args[0] == "validate")
            {
                // Records are always read as W-2C, and each must implement IFormValidation and
                // IId, or the casts below throw InvalidCastException.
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
            if (args.Length == 3 && args[0] == "db")
            {
                return Database(args[1], ReadRecords("3921", args[2]));
            }
            Console.Error.WriteLine("usage: pdf <form type> <template name> <records.json> <out.pdf> [FormKind] [PrintType] [draft]");
            Console.Error.WriteLine("       print <form type> <template name> <records.json> [FormKind] [PrintType] [draft] [x y width height]");
            Console.Error.WriteLine("       validate <W-2C records.json>");
            Console.Error.WriteLine("       db <insert|select|update|delete> <3921 records.json>   (SQLSERVER_CONNECTION names the server)");
            return 2;
        }

        /// <summary>Runs one of the 3921 database operations on the records through the host's own connection.</summary>
        private static int Database(string operation, List<object> records)
        {
            IDatabaseOperations operations = FindDataOperations("3921");
            // The connection is created but not opened here. The plug-in receives it through
            // HostConnection with Transaction left null, and the using closes it whatever the
            // outcome.
            using (SqlConnection connection = new SqlConnection(Environment.GetEnvironmentVariable("SQLSERVER_CONNECTION")))
            {
                operations.SetConnection(new HostConnection { Connection = connection });
                // An unknown operation name reaches the throw expression before any plug-in call,
                // so nothing runs against the database.
                DatabaseOperationResult result = operation == "insert" ? operations.Insert(records)
                    : operation == "select" ? operations.Select(records)
                    : operation == "update" ? operations.Update(records)
                    : operation == "delete" ? operations.Delete(records)
                    : throw new ArgumentException("unknown operation " + operation);
                Console.WriteLine(operation + ": " + (result.Success ? "done" : "failed: " + result.Exception.Message + "\n  " + result.Sql));
                if (result.Success && operation == "select")
                {
                    // Serializes the same objects that Select received, so it shows whatever
                    // values the operation left in them.
                    Console.WriteLine(JsonSerializer.Serialize(records, new JsonSerializerOptions { WriteIndented = true }));
                }
                return result.Success ? 0 : 1;
            }
        }

        public static IDatabaseOperations FindDataOperations(string formType)
        {
            // Single throws InvalidOperationException when no type, or more than one, carries
            // DataOperations together with this form type and the fixed year.
            Type operations = Plugin.GetTypes().Single(t => t.GetCustomAttribute<DataOperationsAttribute>() != null
                && t.GetCustomAttribute<FormTypeAttribute>()?.FormType == formType && t.GetCustomAttribute<FormYearAttribute>()?.Year == 2022);
            return (IDatabaseOperations)Activator.CreateInstance(operations);
        }

        /// <summary>The host's connection to its database, handed to the plug-in.</summary>
        public class HostConnection : IDatabaseConnection
        {
            public IDbConnection Connection { get; set; }
            public IDbTransaction Transaction { get; set; }
        }

        public static IPrint FindPrinter(string formType, string templateName)
        {
            // Same rule as FindDataOperations, but the match is on the Print attribute's template
            // name instead of DataOperations.
            Type printer = Plugin.GetTypes().Single(t => t.GetCustomAttribute<FormTypeAttribute>()?.FormType == formType
                && t.GetCustomAttribute<FormYearAttribute>()?.Year == 2022
                && t.GetCustomAttribute<PrintAttribute>()?.TemplateName == templateName);
            return (IPrint)Activator.CreateInstance(printer);
        }

        /// <summary>The form's data class: 1099-Q is RalriTo.Forms2022._1099_Q, W-2G is W_2G.</summary>
        public static Type DataClass(string formType)
        {
            // For example "3921" becomes RalriTo.Forms2022._3921. The true argument makes GetType
            // throw when no such class exists, and an empty form type throws on formType[0].
            return Plugin.GetType("RalriTo.Forms2022." + (char.IsDigit(formType[0]) ? "_" : "") + formType.Replace('-', '_'), true);
        }

        /// <summary>The records as the form's data class.</summary>
        public static List<object> ReadRecords(string formType, string path)
        {
            // The list type is built at run time so that the serializer creates instances of the
            // data class. The file must hold a JSON array; a literal null leaves records null, and
            // Cast then throws ArgumentNullException.
            IList records = (IList)JsonSerializer.Deserialize(File.ReadAllText(path), typeof(List<>).MakeGenericType(DataClass(formType)));
            return records.Cast<object>().ToList();
        }

        /// <summary>[FormKind] [PrintType] [draft] [x y width height], from args[start] on.</summary>
        private static PrintParameters Parameters(string[] args, int start)
        {
            List<string> rest = args.Skip(start).ToList();
            PrintParameters parameters = new PrintParameters();
            // Enum.Parse throws ArgumentException for a name that is not a member of the enum, and
            // the match is case-sensitive.
            if (rest.Count > 0) parameters.FormKind = Enum.Parse<PrintParameters.FormKindEnum>(rest[0]);
            if (rest.Count > 1) parameters.PrintType = Enum.Parse<PrintParameters.PrintTypeEnum>(rest[1]);
            // Draft is on only when the third option is exactly "draft"; any other word there
            // keeps it off and still lets the offsets follow.
            parameters.IsDraft = rest.Count > 2 && rest[2] == "draft";
            // Offsets need all four numbers. With rest as [kind, type, draft, 1.5, 2, 0, 0] (seven
            // items), the offset becomes (1.5, 2) and the size offset (0, 0); with fewer than
            // seven items the numbers are ignored. InvariantCulture makes "1.5" parse with a dot
            // on any machine.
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
