using Xunit;

// Many tests time real threads, sockets and sound buffers: run the classes one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("Peldatro.Tests.RenveBex.MainWindowLast", "Peldatro.Tests")]
