/*
 * Story formats: Text is 0 and so the default, and Video is 1.
 */
namespace BelbeVia.Enums
{
    public enum StoryTypeEnum
    {
        Text,
        Video
    }
}
