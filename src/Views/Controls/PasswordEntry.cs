namespace TalsaVan.Mobile.App.Views.Controls;

/// <summary>
/// Entry for a password: the text is masked. Text is Entry's bindable, two-way property.
/// </summary>
public class PasswordEntry : Entry
{
    public PasswordEntry()
    {
        IsPassword = true;
    }
}
