/*
 * Holds one imported patient as a Hologic or Lunar record; both fields start null.
 */
namespace Data_Import
{
    class ImportedPatient
    {
        public HologicPatient HologicImport;
        public LunarPatient LunarImport;
    }

}
