/*
 * Two kinds of commented item: Story is 0 and Content is 1.
 */
namespace BelbeVia.Enums
{
    public enum ContentTypeComment
    {
        Story,
        Content
    }
}
