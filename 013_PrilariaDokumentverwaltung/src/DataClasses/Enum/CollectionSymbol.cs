/*
 * Names twenty-eight lowercase symbols in one enumeration; folder is the default value zero, and
 * the rest are numbered in order.
 */
namespace Prilaria.Dokumentverwaltung.DataClasses.Enum
{
    public enum CollectionSymbol
    {
        folder, ambulance, heart, nose, pregnant, wheelchair, bandaid, blood, brain, medical, teeth, doctor, ear, dropper, eye, eyetest,
		genetics, lab, injection, lungs, medicine, muscle, nurse, ovary, injury, pelvis, massage, xray
	}
}
