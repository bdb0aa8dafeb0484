// Windows Forms under Mono keeps one display connection: its tests must not run side by side.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
