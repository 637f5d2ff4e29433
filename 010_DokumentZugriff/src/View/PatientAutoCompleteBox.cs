/*
 * Gives the generic auto-complete control a non-generic class typed to Patient.
 */
using DokumentZugriff.Model;
using Prilaria.Controls.Wpf;
using System.Windows.Controls;

namespace DokumentZugriff.View
{
    public class PatientAutoCompleteBox : AutoCompleteBox<Patient>
    {
        public PatientAutoCompleteBox() : base()
        {
        }
    }
}
