/*
 * Handler type for the UpdateProgress event; receives the integer value.
 */
namespace CMXMLXC8BF
{
    public delegate void __XMLCheck_UpdateProgressEventHandler(int value);
}
