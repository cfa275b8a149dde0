/*
 * Declares a contract for cell data that exposes a readable and settable display value.
 */
namespace MiveTra.Base.ListBase.UI.Inline
{
    public interface IComplexCellData
    {
        object DisplayValue { set; get; }
    }
}
