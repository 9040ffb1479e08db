/*
 * Names products with explicit, non-contiguous integer values, so the values are not sequential
 * indexes, and casting any int to Product succeeds even without a matching member.
 */
namespace BelbeRel
{
    public enum Product
    {
        // ReSharper disable UnusedMember.Local
        Takeaway = 100,
        Curriculum = 200,
        Station = 400,
        HouseRental = 1000,
        Movement = 1100,
        ReferenciasSibs = 1200,
        MiteVan = 1300,
        WorkerCommission = 1400,
        TeltavikImport = 1500,
        Alerter = 1,
        MobileLoader = 2,
        Belsavo = 3
        // ReSharper restore UnusedMember.Local
    }
}
