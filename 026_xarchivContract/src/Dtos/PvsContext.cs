/*
 * Pairs a shared data path with a PvsType value.
 */
using x.archiv.Contract.Enums;

namespace x.archiv.Contract.Dtos
{
    public class PvsContext
    {
        public string SharedDataPath { get; set; }
        public PvsType PvsType { get; set; }
    }
}
