/*
 * Fills the embedded 5498-ESA backer template and gives each record its own page, because the slot
 * count is zero. PrintToPDF and Print share their steps: keep the 5498-ESA records, turn each into
 * field data, group the fields into pages with FillFormsData, and apply each page to a Generate on
 * the template stream. PrintToPDF returns the result in memory, and Print hands the generated
 * files to Render for printing.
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
[Print("5127_L58ESAB-5498ESA-2022-Backer.pdf")]
public class Print_5127_L58ESAB_5498ESA_2022_Backer : IPrint { 
	public const string RESOURCE_NAME = "a949ffe8-ad73-4274-bd2d-1ac3443dc601";
	/// <summary>
	/// With zero, FillFormsData closes a page after every record and never puts two records on one
	/// page.
	/// </summary>
	public const int FORMS_PER_PAGE = 0;
	/// <summary>
	/// Selects by runtime type, so any class implementing I_5498_ESA is kept and other objects are
	/// dropped without error.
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
		// With 0 slots, Recipient mode runs the inner loop zero times, so each record yields an
		// empty field list (one blank backer page per record). Other kinds give one page per
		// record, with "#" fields suffixed 1, because slot 1 >= 0 always holds.
		var pages = FillFormsData(formsData, FORMS_PER_PAGE, parameters.FormKind == PrintParameters.FormKindEnum.Recipient);
		var assembly = System.Reflection.Assembly.GetExecutingAssembly();
		var stream = assembly.GetManifestResourceStream(RESOURCE_NAME);
		var generator = new Generate(stream, parameters.IsDraft, parameters.PrintType == PrintParameters.PrintTypeEnum.Transmittal);
		foreach (var page in pages) {
			generator.ApplyDataToPage(page);
		}
		// The temp file only carries the saved document into a MemoryStream. It is deleted once
		// its bytes are read, and the stream is returned at position 0.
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
		// Print writes the pages to files, and Render prints them using the pre-printed position
		// and size offsets from the parameters.
		var files = generator.SaveToFiles();
        var renderer = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset); renderer.PrintPdf();
	}
    /// <summary>
    /// Builds one field list per page from the per-record field lists. Each field is cloned, and
    /// names containing "#" get the current slot number appended.
    /// </summary>
    private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage) {
        var pages = new List<List<FieldData>>();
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
            // Every record closes its page above, so page is empty after the loop and this adds
            // nothing here; it matters only for a positive slot count that the records don't fill
            // evenly.
            if (page.Count > 0) {
                pages.Add(page);
            }
        }
        return pages;
    }	
 }
}
