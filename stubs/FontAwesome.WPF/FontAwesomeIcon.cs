// Stand-in for FontAwesome.WPF (icon font controls for WPF), which the NuGet mirror does not
// serve. Only the icons that the project's code and XAML name are listed.
namespace FontAwesome.WPF
{
    public enum FontAwesomeIcon
    {
        ArrowCircleLeft,
        ArrowCircleRight,
        Check,
        CheckCircle,
        ClockOutline,
        Close,
        Exclamation,
        ExclamationTriangle,
        Info,
        InfoCircle,
        Minus,
        MinusCircle,
        PencilSquareOutline,
        Plus,
        PlusCircle,
        Retweet,
        Times
    }
}
