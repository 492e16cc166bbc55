using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Xamarin.Forms.Xaml;

[assembly: Guid("dffa3781-c48c-461a-b407-4c61a97b85d0")]

#if DEBUG
[assembly: XamlCompilation(XamlCompilationOptions.Skip)]
#else
[assembly: XamlCompilation(XamlCompilationOptions.Compile)]
#endif
