using System.Collections.Generic;

namespace BelbeVia.Models.Api
{
    public class AuthorDto
    {
        public string DisplayName { get; set; }
        public string Image { get; set; }
    }

    public class StatsDto
    {
        public int ChallengesAccepted { get; set; }
        public int Comments { get; set; }
        public int Likes { get; set; }
        public int Views { get; set; }
    }

    public class TagDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<TagDto> SubTags { get; set; }
    }

    /// <summary>
    /// A set of tags and the searches it is offered for.
    /// </summary>
    public class TagGroupDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public List<TagDto> Tags { get; set; }
        public bool ForContentSearch { get; set; }
        public bool ForStorySearch { get; set; }
        public bool ForUserProfile { get; set; }
        public bool ForGroupSearch { get; set; }
    }

    /// <summary>
    /// The interests picked in one tag group, as sent when saving the user's tags.
    /// </summary>
    public class TagSetDto
    {
        public int TagSetId { get; set; }
        public int[] TagIds { get; set; }
    }

    public class CommentDto
    {
        public int Id { get; set; }
        public System.DateTime DateCreated { get; set; }
        public string Message { get; set; }
        public AuthorDto PostedBy { get; set; }
        public List<CommentDto> CommentReplies { get; set; }
    }

    /// <summary>
    /// Request body for posting a comment: {"comment": value}.
    /// </summary>
    public class CommentDto<T>
    {
        public CommentDto(T comment)
        {
            Comment = comment;
        }

        [Newtonsoft.Json.JsonProperty("comment")]
        public T Comment { get; set; }
    }

    /// <summary>
    /// Request body for liking or unliking: {"like": value}.
    /// </summary>
    public class LikeDto<T>
    {
        public LikeDto(T like)
        {
            Like = like;
        }

        [Newtonsoft.Json.JsonProperty("like")]
        public T Like { get; set; }
    }

    /// <summary>
    /// Id of an object the server has just created.
    /// </summary>
    public class ObjectCreationDto
    {
        public int Id { get; set; }
    }

    /// <summary>
    /// Body of a 4xx response: a message and, for invalid input, the messages per field.
    /// </summary>
    public class ErrorModel
    {
        public string Message { get; set; }
        public Dictionary<string, string[]> ModelState { get; set; }
    }
}
