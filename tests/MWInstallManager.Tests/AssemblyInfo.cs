// the tests share the machine's registry (Mono keeps it in files) and the install key: run them one at a time
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
