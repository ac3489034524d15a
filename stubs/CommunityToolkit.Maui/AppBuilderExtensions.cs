// Stand-in for the CommunityToolkit.Maui package: no NuGet registry here serves it, so this holds only
// the part of it that the app calls (MauiProgram.cs: UseMauiCommunityToolkit()).
namespace CommunityToolkit.Maui;

public static class AppBuilderExtensions
{
    /// <summary>Nothing of the toolkit needs registering here, so the builder is returned as it is.</summary>
    public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
}
