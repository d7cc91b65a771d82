using Xunit;

// Программы держат состояние в статических классах: тесты идут по одному.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
