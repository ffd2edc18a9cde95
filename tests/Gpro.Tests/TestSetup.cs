using Xunit;

// Every test shares Global's static state, so none run side by side.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Property.cs names this WPF namespace without using it; plain .NET has no such namespace.
namespace System.Windows.Resources { }
