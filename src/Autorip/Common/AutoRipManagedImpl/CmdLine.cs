/*
 * A command-line executor whose constructor starts in an empty state: no business logic, undefined
 * command, empty action file path, null search string.
 */
using ManagedInterfaces;
using Tormera.Common;

internal class RipperCommandLineExecutor : ICommandLineExecutor
{
    protected string actionFilePath;
    protected ECommandType cmdAction;
    protected AutoRip.IRadioBussinessLogic businessLogic;
    protected string searchString;

    public RipperCommandLineExecutor()
    {
        businessLogic = null;
        cmdAction = ECommandType.cmdUndefined;
        actionFilePath = string.Empty;
        searchString = null;
    }
}
