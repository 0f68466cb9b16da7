/*
 * Fills an embedded 5498-ESA template with record data, up to three records to a page. PrintToPDF
 * and Print each select the 5498-ESA records, flatten them to field data, split that data into
 * pages with FillFormsData and apply every page to a Generate on the template stream. Only the
 * output step differs: PrintToPDF returns a memory stream and Print starts a Render print job.
 */
using System; 
using System.Collections.Generic; 
using System.Linq; 
using System.IO; 
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;
using RalriTo.Forms2022;
namespace LanviLor.Forms2022 {
[FormType("5498-ESA")]
[FormYear(2022)]
[Print("5127_L58ESAB-5498ESA-2022-OUTPUT.pdf")]
public class Print_5127_L58ESAB_5498ESA_2022_OUTPUT : IPrint { 
	public const string RESOURCE_NAME = "ca3268b9-a313-4793-8dce-e2037b1fa33c";
	/// <summary>
	/// Slot count per page; "#" fields get suffixes from 1 up to this value.
	/// </summary>
	public const int FORMS_PER_PAGE = 3;
	public List<I_5498_ESA> ExtractOperableItems(List<object> objects) {
		var type = typeof(I_5498_ESA);
		return objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (I_5498_ESA)q).ToList();
	}	
	/// <summary>
	/// Throws when no input object implements I_5498_ESA, so an empty document is never produced.
	/// </summary>
	public Stream PrintToPDF(List<object> forms, PrintParameters parameters) {
		var printableForms = ExtractOperableItems(forms);
		if (printableForms.Count == 0) {
			throw new Exception("No printable forms found");
		}
		var formsData = new List<List<FieldData>>();
		foreach (var form in printableForms) {
            formsData.Add((form as _5498_ESA).ToFieldData());
		}
		var pages = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Recipient);
		var assembly = System.Reflection.Assembly.GetExecutingAssembly();
		// The template is read from the executing assembly by resource name. Generate receives it
		// together with the draft flag and a flag for whether the print type is Transmittal.
		var stream = assembly.GetManifestResourceStream(RESOURCE_NAME);
		var generator = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Transmittal);
		foreach (var page in pages) {
			generator.ApplyDataToPage(page);
		}
		string outputFile = Path.GetTempFileName();
		generator.Save(outputFile); 
        // Copying the bytes lets the temp file be deleted before the stream is returned.
        MemoryStream ms = new MemoryStream(File.ReadAllBytes(outputFile)); 
        ms.Position = 0; 
        File.Delete(outputFile); 
        return ms;
	}
	public void Print(List<object> forms, PrintParameters parameters) {
		var printableForms = ExtractOperableItems(forms);
		if (printableForms.Count == 0) {
			throw new Exception("No printable forms found");
		}
		var formsData = new List<List<FieldData>>();
		foreach (var form in printableForms) {
            formsData.Add((form as _5498_ESA).ToFieldData());
		}
		var pages = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Recipient);
		var assembly = System.Reflection.Assembly.GetExecutingAssembly();
		var stream = assembly.GetManifestResourceStream(RESOURCE_NAME);
		var generator = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Transmittal);
		foreach (var page in pages) {
			generator.ApplyDataToPage(page);
		}
		var files = generator.SaveToFiles();
        var renderer = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset); renderer.PrintPdf();
	}
    private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage) {
        var pages = new List<List<FieldData>>();
        // In Recipient kind each record is copied into all three slots of its own page.
        if (sameRecipientPerPage) {
            foreach (var recipient in data) {
                var page = new List<FieldData>();
                for (var i = 1; i <= numberOfFormsPerPage; i++) {
                    foreach (var field in recipient) {
                        var clone = field.Clone();
                        if (clone.Name.Contains("#")) { 
                            clone.Name += i;
                        }
                        page.Add(clone);
                    }
                }
                pages.Add(page);
            }
        } else {
            // slot counts from 1 and restarts after each full page. With 4 records and 3 slots,
            // records 1 to 3 get suffixes 1, 2 and 3 and fill the first page, and record 4 gets
            // suffix 1 on a second page.
            var slot = 1;
            List<FieldData> page = new List<FieldData>();
            foreach (var recipient in data) {
                foreach (var field in recipient) {
                    var clone = field.Clone();
                    if (clone.Name.Contains("#")) { 
                        clone.Name += slot;
                    }
                    page.Add(clone);
                }
                if (slot >= numberOfFormsPerPage) {
                    pages.Add(page);
                    slot = 0;
                    page = new List<FieldData>();
                }
                slot++;
            }
            // Adds the trailing partial page, such as the one-record page in that example.
            if (page.Count > 0) {
                pages.Add(page);
            }
        }
        return pages;
    }	
 }
}
