using Xunit;

// The games share one SDL window and GraphicsDevice at a time, and static state (Guide.IsTrialMode).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
