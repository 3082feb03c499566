namespace MailClient.Domain.Validation;

public static class SafeFileName
{
    private static readonly HashSet<string> Executable = new(StringComparer.OrdinalIgnoreCase)
    {
        "exe", "com", "scr", "pif", "bat", "cmd", "msi", "msp", "cpl", "dll", "sys", "lnk", "url", "reg",
        "hta", "js", "jse", "vbs", "vbe", "wsf", "wsh", "ps1", "psm1", "jar", "appx", "msix", "application",
        "gadget", "inf", "scf", "msc", "iso", "img", "vhd", "vhdx", "sh", "py"
    };

    /// <summary>
    /// Decides by the real last extension: trailing dots and spaces, which Windows drops, are removed
    /// first, so "faktura.pdf.exe" and "faktura.exe. " are both flagged.
    /// </summary>
    public static bool IsPotentiallyExecutable(string fileName)
    {
        var name = fileName.TrimEnd('.', ' ', '\t');
        var dot = name.LastIndexOf('.');
        return dot >= 0 && Executable.Contains(name[(dot + 1)..].Trim());
    }
}
