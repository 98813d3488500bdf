/*
 * Holds what one room contains: the room id is fixed by the constructor, while MakeEmpty and
 * MakeItem rewrite the type and content id in place, and an emptied room gets an empty id.
 */
namespace AlvoRo
{
    public class Content
    {
        public Content(int roomId, ContentType type, string contentId)
        {
            RoomId = roomId;
            Type = type;
            ContentId = contentId;
        }

        public int RoomId { get; private set; }

        public ContentType Type { get; private set; }

        public string ContentId { get; private set; }

        public void MakeEmpty()
        {
            Type = ContentType.Empty;
            ContentId = string.Empty;
        }
        
        public void MakeItem(string contentId)
        {
            Type = ContentType.Item;
            ContentId = contentId;
        }
    }
}
