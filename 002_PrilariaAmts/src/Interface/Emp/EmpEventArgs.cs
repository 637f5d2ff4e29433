/*
 * Event data that carries the current Emp business object.
 */
using Prilaria.Amts.Bo;

namespace Prilaria.Amts.Interface.Emp {
  internal class EmpEventArgs {

    public Bo.Emp EmpAktuell { get; set; }

  }
}
