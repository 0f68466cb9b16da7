// Stands in for the missing framework: what the host hands a printer for one run.
using System.Drawing;

namespace FireFormInterfaces
{
    public class PrintParameters
    {
        public enum FormKindEnum
        {
            ByRecipient, Combine, Combined, Copy, CopyA, CopyB, Copy_A, Fill, ONE_RECIPIENT_PER_PAGE,
            OneRecipientPerPage, Original, REGULAR_COPY, Recipient, RecipientCopy, SameRecipientPerPage, Single, W2
        }

        public enum PrintTypeEnum
        {
            AcroField, CORRECT, Centered, Copy, CorrectedRECIPIENT, DIRECT_TO_PRINTER, Form, FullSize, HighRes, IRS,
            Image, MULTIPLE_FORMS_PER_PAGE, NonCorrect, OnDemand, Overlay, PRINT_IMAGE, PrePrinted, Printing,
            RegularPrintUSPS, Service, Transmittal, Typed, Web
        }

        public FormKindEnum FormKind { get; set; }
        public PrintTypeEnum PrintType { get; set; }
        public bool IsDraft { get; set; }
        /// <summary>Shift of the printed page in points: x to the right, y down.</summary>
        public PointF PrePrintedOffset { get; set; }
        /// <summary>Change of the printed page's width and height in points.</summary>
        public SizeF PrePrintedSizeOffset { get; set; }
    }
}
