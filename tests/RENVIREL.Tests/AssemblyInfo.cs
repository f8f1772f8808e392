// MAUI keeps Application.Current, routes and the device services in statics: one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
