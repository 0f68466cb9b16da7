/*
 * Two printers for 2022 form 5498, one placing two forms on each page and one placing one, each
 * built on its own embedded PDF template. In both, a public entry point keeps only the I_5498
 * inputs, turns each into a list of FieldData, and passes the lists to FillFormsData, which groups
 * them into pages and numbers the '#' field names by slot. Each page is then applied to a Generate
 * object created from the template stream, with the draft and corrected-recipient flags.
 * PrintToPDF returns the result as an in-memory stream, while Print saves it to files and hands
 * them to Render for printing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FireFormCode;
using RalriTo.Forms2022;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;

namespace LanviLor.Forms2022
{
    /// <summary>
    /// Tags the class with the form type, year and output PDF name it handles.
    /// </summary>
    [FormType("5498")]
    [FormYear(2022)]
    [Print("5172_L58C-5498-2022-OUTPUT.pdf")]
    public class Print_5172_L58C_5498_2022_OUTPUT : IPrint
    {
        /// <summary>
        /// Name of the embedded manifest resource that GetManifestResourceStream opens as the PDF
        /// template.
        /// </summary>
        public const string RESOURCE_NAME = "b7169264-5a50-456e-8240-d762b8f343b9";
        /// <summary>
        /// Passed to FillFormsData as the number of slots on a page, so '#' field names end in 1 or
        /// 2.
        /// </summary>
        public const int FORMS_PER_PAGE = 2; // Two forms per page

        /// <summary>
        /// The test uses each element's runtime type, so subclasses and implementers of I_5498 are
        /// kept and everything else is dropped in its original order; a null element makes
        /// q.GetType() throw NullReferenceException.
        /// </summary>
        public List<I_5498> ExtractOperableItems(List<object> objects)
        {
            var target = typeof(I_5498);

            // fetch a list of objects that we can use, the rest are not for us. We don't care about the rest
            return objects
                .Where(q => target.IsAssignableFrom(q.GetType()))
                .Select(q => (I_5498)q)
                .ToList();
        }

        /// <summary>
        /// Generates the PDF as a stream
        /// </summary>
        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            // The conversion below casts each kept item to _5498 before calling ToFieldData.
            var printableObjects = ExtractOperableItems(forms);
            
            if (printableObjects.Count == 0)
            {
                // An input with no I_5498 items stops here, before any template stream is opened
                // or any file is written.
                throw new Exception("No printable forms found");
            }

            // Convert to FieldData
            List<List<FieldData>> formsFieldDataList = new List<List<FieldData>>();
            foreach (var form in printableObjects)
            {
                // Each form gets one FieldData list, in input order, which FillFormsData later
                // groups into pages.
                formsFieldDataList.Add((form as _5498).ToFieldData());
            }

            // Fill two forms per page
            List<List<FieldData>> filledData = FillFormsData(formsFieldDataList, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Copy_A);

            // Create the PDF
            Generate generator = new Generate(
                System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME),
                parameters.IsDraft,
                parameters.PrintType == PrintParameters.PrintTypeEnum.CorrectedRECIPIENT
            );

            // Print every set of data
            foreach (List<FieldData> page in filledData)
            {
                // Pages are applied one at a time in the order FillFormsData produced them.
                generator.ApplyDataToPage(page);
            }

            // The generator writes to a path, so the output goes through a temporary file and is
            // then read back into memory.
            string tempFileName = Path.GetTempFileName();
            generator.Save(tempFileName);

            // Setting Position to 0 makes the caller read the stream from its first byte.
            var result = new MemoryStream(File.ReadAllBytes(tempFileName));
            result.Position = 0;

            // The temporary file is removed once its bytes are in the MemoryStream, so only the
            // returned stream holds the PDF.
            File.Delete(tempFileName);
            return result;
        }

        /// <summary>
        /// Runs the print job
        /// </summary>
        public void Print(List<object> forms, PrintParameters parameters)
        {
            // The steps up to ApplyDataToPage match PrintToPDF; only the output step differs.
            var printableObjects = ExtractOperableItems(forms);
            
            if (printableObjects.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            // Convert to FieldData
            List<List<FieldData>> formsFieldDataList = new List<List<FieldData>>();
            foreach (var form in printableObjects)
            {
                formsFieldDataList.Add((form as _5498).ToFieldData());
            }

            // Fill two forms per page
            List<List<FieldData>> filledData = FillFormsData(formsFieldDataList, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Copy_A);

            // Create the PDF
            Generate generator = new Generate(
                System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME),
                parameters.IsDraft,
                parameters.PrintType == PrintParameters.PrintTypeEnum.CorrectedRECIPIENT
            );

            // Print every set of data
            foreach (List<FieldData> page in filledData)
            {
                generator.ApplyDataToPage(page);
            }

            // SaveToFiles returns the file names that the renderer prints.
            List<string> fileNames = generator.SaveToFiles();

            // The pre-printed offsets from the parameters are passed on to the renderer with the
            // files.
            Render renderer = new Render(fileNames, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            renderer.PrintPdf();
        }

        /// <summary>
        /// Fills the pages with form data suffixed with form number
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            // Each inner list becomes one page. An empty data list gives an empty result, although
            // both callers throw before that can happen.
            List<List<FieldData>> filled = new List<List<FieldData>>();

            // True only for Copy_A. In that case every page holds copies of a single recipient's
            // form and is never shared with another recipient.
            if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {
                    List<FieldData> oneSheet = new List<FieldData>();

                    // With two forms per page, a field named "X#" becomes "X#1" and "X#2" on the
                    // same sheet; a field without '#' is added once per copy under the same name.
                    for (int j = 1; j <= numberOfFormsPerPage; j++)
                    {
                        foreach (var oneField in recipient)
                        {
                            // The renaming is applied to what Clone returns, not to the field held
                            // in the recipient's list.
                            var newField = oneField.Clone();
                            
                            if (newField.Name.Contains("#"))
                            {
                                newField.Name = $"{newField.Name}{j}";
                            }
                            oneSheet.Add(newField);
                        }
                    }
                    filled.Add(oneSheet);
                }
            }
            else
            {
                // slot runs from 1 to numberOfFormsPerPage and is the suffix given to '#' field
                // names for the current recipient.
                int slot = 1;
                List<FieldData> oneSheet = new List<FieldData>();
                foreach (var recipient in data)
                {
                    foreach (var oneField in recipient)
                    {
                        var newField = oneField.Clone();
                        
                        if (newField.Name.Contains("#"))
                        {
                            newField.Name = $"{newField.Name}{slot}";
                        }
                        oneSheet.Add(newField);
                    }
                    // A full page is flushed and slot is reset to 0 so that the slot++ below
                    // starts the next page at 1. With three recipients and two per page, the first
                    // page gets slots 1 and 2, and the third recipient starts a new page at slot
                    // 1.
                    if (slot >= numberOfFormsPerPage)
                    {
                        filled.Add(oneSheet);
                        slot = 0;
                        oneSheet = new List<FieldData>();
                    }

                    slot++;
                }

                // Keeps a partly filled last page, such as the single third recipient in the
                // example above; an empty sheet left after an exact flush is not added.
                if (oneSheet.Count > 0)
                {
                    filled.Add(oneSheet);
                }
            }

            return filled;
        }
    }

    /// <summary>
    /// Same pipeline as the class above, with its own template and one form per page.
    /// </summary>
    [FormType("5498")]
    [FormYear(2022)]
    [Print("5170_L58A-5498-2022-INPUT.pdf")]
    public class Print_5170_L58A_5498_2022_INPUT : IPrint
    {
        /// <summary>
        /// Embedded template resource for this layout, opened the same way as in the two-per-page
        /// class.
        /// </summary>
        public const string RESOURCE_NAME = "bbab4e5c-05f7-4545-9bcd-7429f0456156";
        /// <summary>
        /// With one slot, every '#' field name ends in 1 and every recipient fills its own page.
        /// </summary>
        public const int FORMS_PER_PAGE = 1; // One form per page

        public List<I_5498> ExtractOperableItems(List<object> objects)
        {
            var target = typeof(I_5498);

            // fetch a list of objects that we can use, the rest are not for us. We don't care about the rest
            return objects
                .Where(q => target.IsAssignableFrom(q.GetType()))
                .Select(q => (I_5498)q)
                .ToList();
        }

        /// <summary>
        /// Generates the PDF as a stream
        /// </summary>
        public Stream PrintToPDF(List<object> forms, PrintParameters parameters)
        {
            // An input with no I_5498 items throws before the template is opened.
            var printableObjects = ExtractOperableItems(forms);
            
            if (printableObjects.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> formsFieldDataList = new List<List<FieldData>>();
            foreach (var form in printableObjects)
            {
                formsFieldDataList.Add((form as _5498).ToFieldData());
            }

            // With FORMS_PER_PAGE at 1, both branches of FillFormsData give one page per
            // recipient, so Copy_A changes nothing here.
            List<List<FieldData>> filledData = FillFormsData(formsFieldDataList, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Copy_A);

            Generate generator = new Generate(
                System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME),
                parameters.IsDraft,
                parameters.PrintType == PrintParameters.PrintTypeEnum.CorrectedRECIPIENT
            );

            foreach (List<FieldData> page in filledData)
            {
                generator.ApplyDataToPage(page);
            }

            // Same temp-file round trip as the two-per-page class; the file is deleted after its
            // bytes are copied into memory.
            string tempFileName = Path.GetTempFileName();
            generator.Save(tempFileName);

            var result = new MemoryStream(File.ReadAllBytes(tempFileName));
            result.Position = 0;

            File.Delete(tempFileName);
            return result;
        }

        /// <summary>
        /// Runs the print job
        /// </summary>
        public void Print(List<object> forms, PrintParameters parameters)
        {
            var printableObjects = ExtractOperableItems(forms);
            
            if (printableObjects.Count == 0)
            {
                throw new Exception("No printable forms found");
            }

            List<List<FieldData>> formsFieldDataList = new List<List<FieldData>>();
            foreach (var form in printableObjects)
            {
                formsFieldDataList.Add((form as _5498).ToFieldData());
            }

            // Produces the same pages as in PrintToPDF; only the output step after ApplyDataToPage
            // differs.
            List<List<FieldData>> filledData = FillFormsData(formsFieldDataList, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Copy_A);

            Generate generator = new Generate(
                System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(RESOURCE_NAME),
                parameters.IsDraft,
                parameters.PrintType == PrintParameters.PrintTypeEnum.CorrectedRECIPIENT
            );

            foreach (List<FieldData> page in filledData)
            {
                generator.ApplyDataToPage(page);
            }

            List<string> fileNames = generator.SaveToFiles();

            // The saved files are printed with the pre-printed offsets from the parameters.
            Render renderer = new Render(fileNames, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset);
            renderer.PrintPdf();
        }

        /// <summary>
        /// Fills the pages with form data suffixed with form number
        /// </summary>
        private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage)
        {
            List<List<FieldData>> filled = new List<List<FieldData>>();

            if (sameRecipientPerPage)
            {
                foreach (var recipient in data)
                {
                    List<FieldData> oneSheet = new List<FieldData>();

                    // With one form per page this loop runs once, so fields are renamed with
                    // suffix 1 and appear once.
                    for (int j = 1; j <= numberOfFormsPerPage; j++)
                    {
                        foreach (var oneField in recipient)
                        {
                            var newField = oneField.Clone();
                            
                            if (newField.Name.Contains("#"))
                            {
                                newField.Name = $"{newField.Name}{j}";
                            }
                            oneSheet.Add(newField);
                        }
                    }
                    filled.Add(oneSheet);
                }
            }
            else
            {
                int slot = 1;
                List<FieldData> oneSheet = new List<FieldData>();
                foreach (var recipient in data)
                {
                    foreach (var oneField in recipient)
                    {
                        var newField = oneField.Clone();
                        
                        if (newField.Name.Contains("#"))
                        {
                            newField.Name = $"{newField.Name}{slot}";
                        }
                        oneSheet.Add(newField);
                    }
                    // With one form per page this is true for every recipient, so each recipient's
                    // fields are flushed as their own page.
                    if (slot >= numberOfFormsPerPage)
                    {
                        filled.Add(oneSheet);
                        slot = 0;
                        oneSheet = new List<FieldData>();
                    }

                    slot++;
                }

                // This only matters when more than one form fits on a page; with one per page the
                // sheet is always empty after the last flush.
                if (oneSheet.Count > 0)
                {
                    filled.Add(oneSheet);
                }
            }

            return filled;
        }
    }
}
