/*
 * Holds paging and sorting parameters for an examination query; sortOrder can be changed only
 * through SetSortOrder and starts as desc.
 */
using System;
using System.ComponentModel;

namespace x.archiv.Contract.Dtos.MediDok
{
    public class MediDokExaminationQueryDto
    {
        public int offset { get; set; }

        public int limit { get; set; }

        public string sortField { get; set; } = null!;

        public void SetSortOrder(ListSortDirection direction)
        {
            // Ascending maps to asc and Descending to desc; any other value, e.g.
            // (ListSortDirection)5, throws and leaves sortOrder unchanged.
            sortOrder = direction switch
            {
                ListSortDirection.Ascending => "asc",
                ListSortDirection.Descending => "desc",
                _ => throw new ArgumentOutOfRangeException(nameof(direction), direction, "Ungültige Sortierreihenfolge")
            };
        }

        public string sortOrder { get; private set; } = "desc";
    }
}
