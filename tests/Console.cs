using Xunit;

// Tests that redirect Console or share a program's static state run one after another.
[CollectionDefinition("Console", DisableParallelization = true)]
public class ConsoleCollection { }
