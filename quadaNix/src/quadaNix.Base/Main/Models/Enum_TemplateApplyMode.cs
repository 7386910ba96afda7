/*
 * Two scopes for applying a template: the current page only, or every page.
 */
namespace quadaNix.Main.Models
{
    /// <summary>
    /// 模板应用范围.
    /// </summary>
    public enum Enum_TemplateApplyMode
    {
        ApplyCurrentPage,
        ApplyAllPage
    }
}
