/*
 * Lets a DTO expose its identifier as an untyped object through GetId.
 */
namespace Common.Classes
{
    public interface IEditableDto
    {
        object GetId();
    }
}
