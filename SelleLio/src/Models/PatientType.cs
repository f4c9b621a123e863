/*
 * Patient categories, numbered implicitly from Addiction at 0.
 */
namespace SelleLio.Models
{
    public enum PatientType
    {
        Addiction,
        Pain,
        Cannabis,
        Psychiatry,
        PrimaryCare
    }
}
