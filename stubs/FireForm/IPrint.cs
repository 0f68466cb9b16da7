// Stands in for the missing framework: the printer interface that the host calls.
using System.Collections.Generic;
using System.IO;

namespace FireFormInterfaces
{
    public interface IPrint
    {
        Stream PrintToPDF(List<object> forms, PrintParameters parameters);
        void Print(List<object> forms, PrintParameters parameters);
    }
}
