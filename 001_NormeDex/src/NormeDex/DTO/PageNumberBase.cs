/*
 * Paging fields shared by list requests that inherit this class.
 */
namespace NormeDex.DTO
{
    public class PageNumberBase
    {
        public int PageNo { get; set; }
        public int PageSize { get; set; }
        public bool IsInfi { get; set; }
    }
}
