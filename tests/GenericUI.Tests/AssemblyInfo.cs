// Mono's Windows Forms (X11, pango) is not thread-safe: parallel test collections crash the test host.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
