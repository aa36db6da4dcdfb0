/*
 * Handler type for the UpdateStatus event; receives the status string.
 */
namespace CMXMLXC8BF
{
    public delegate void __XMLCheck_UpdateStatusEventHandler(string status);
}
