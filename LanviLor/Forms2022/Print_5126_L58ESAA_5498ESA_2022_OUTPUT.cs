/*
 * Fills an embedded PDF template with 5498-ESA records, three record slots to a page. PrintToPDF
 * and Print run the same steps: keep the 5498-ESA records, flatten each to field data, group the
 * fields into pages with FillFormsData, and apply each page to a Generate built on the template
 * stream. PrintToPDF then returns the result as a memory stream, while Print passes the generated
 * files to Render with the pre-printed offsets.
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
[Print("5126_L58ESAA-5498ESA-2022-OUTPUT.pdf")]
public class Print_5126_L58ESAA_5498ESA_2022_OUTPUT : IPrint { 
	/// <summary>
	/// GetManifestResourceStream looks this up in the executing assembly, so it must equal the
	/// embedded template's resource name.
	/// </summary>
	public const string RESOURCE_NAME = "a843612f-7e26-495a-bc4e-786d5dcd965e";
	public const int FORMS_PER_PAGE = 3;
	/// <summary>
	/// Keeps the objects whose runtime type implements I_5498_ESA, in input order, and drops the
	/// rest without error; the callers throw only when nothing is left.
	/// </summary>
	public List<I_5498_ESA> ExtractOperableItems(List<object> objects) {
		var type = typeof(I_5498_ESA);
		return objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (I_5498_ESA)q).ToList();
	}	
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
		var stream = assembly.GetManifestResourceStream(RESOURCE_NAME);
		var generator = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Transmittal);
		foreach (var page in pages) {
			generator.ApplyDataToPage(page);
		}
		// Generate saves to a path, so the document goes through a temp file. Its bytes are copied
		// into memory and the file is deleted, and the stream starts at position 0 for the caller.
		string outputFile = Path.GetTempFileName();
		generator.Save(outputFile); 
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
    /// <summary>
    /// Returns one field list per page. A field whose name contains "#" gets its slot number
    /// appended, so each slot maps to its own template fields; other fields are cloned as they are.
    /// </summary>
    private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage) {
        var pages = new List<List<FieldData>>();
        if (sameRecipientPerPage) {
            foreach (var recipient in data) {
                var page = new List<FieldData>();
                // In Recipient kind each record gets a page of its own and is repeated in every
                // slot: with 3 slots, "Box#" becomes "Box#1", "Box#2" and "Box#3".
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
            // slot is the next slot number. After a full page it is set to 0, then the
            // increment below brings it back to 1. Example with 7 records and 3 per page: pages
            // hold 3, 3 and 1 records, with suffixes 1,2,3 | 1,2,3 | 1.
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
            // Keeps the last, partly filled page. When the record count is a multiple of the slot
            // count, page is empty here and no blank page is added.
            if (page.Count > 0) {
                pages.Add(page);
            }
        }
        return pages;
    }	
 }
}
