/*
 * Event data that carries the status of an eMP return.
 */
namespace Prilaria.Amts.Interface.Emp {
  internal class EmpRueckgabeEventArgs {

    public EmpRueckgabeStatus Status { get; set; }

  }
}
