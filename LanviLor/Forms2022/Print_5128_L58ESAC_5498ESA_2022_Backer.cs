/*
 * Fills an embedded 5498-ESA backer template and gives each record its own page, because the slot
 * count is zero. Both public methods pick the 5498-ESA records, convert each to field data, page
 * them with FillFormsData and apply the pages to a Generate on the template stream. PrintToPDF
 * returns the saved document as a memory stream, and Print sends the generated files to Render.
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
[Print("5128_L58ESAC-5498ESA-2022-Backer.pdf")]
public class Print_5128_L58ESAC_5498ESA_2022_Backer : IPrint { 
	public const string RESOURCE_NAME = "8ff32e7d-ccac-4fad-8c3c-33576785b43e";
	/// <summary>
	/// Passed to FillFormsData as the slot count; zero gives one page per record in both branches.
	/// </summary>
	public const int FORMS_PER_PAGE = 0;
	/// <summary>
	/// Filters by runtime type against I_5498_ESA and keeps input order, which also becomes the
	/// page order.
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
		// Save takes a path, so the document is written to a temp file, copied into memory and
		// then deleted; the returned stream starts at 0.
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
        // Render receives the saved files along with the pre-printed offsets, and PrintPdf sends
        // them to print.
        var renderer = new Render(files, parameters.PrePrintedOffset, parameters.PrePrintedSizeOffset); renderer.PrintPdf();
	}
    private List<List<FieldData>> FillFormsData(List<List<FieldData>> data, int numberOfFormsPerPage, bool sameRecipientPerPage) {
        var pages = new List<List<FieldData>>();
        if (sameRecipientPerPage) {
            foreach (var recipient in data) {
                var page = new List<FieldData>();
                // With zero slots this loop never runs, so each record adds an empty field list:
                // one page with no data per record.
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
                // The threshold of 0 is met at once, so each record closes its own page with "#"
                // fields suffixed 1, and slot returns to 1.
                if (slot >= numberOfFormsPerPage) {
                    pages.Add(page);
                    slot = 0;
                    page = new List<FieldData>();
                }
                slot++;
            }
            // With zero slots, page is always empty after the loop, so no extra page is added.
            if (page.Count > 0) {
                pages.Add(page);
            }
        }
        return pages;
    }	
 }
}
