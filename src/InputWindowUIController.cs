/*
 * The input window form listed in UIConsts.CLASS_NAMES (INPUT_WINDOW). No code opens it: it has no
 * members of its own beyond the form's.
 */
public class InputWindowUIController : BaseUIController
{
}
