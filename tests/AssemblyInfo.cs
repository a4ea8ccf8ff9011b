using Xunit;

// 测试共享静态状态（单例、控制器），逐个运行
[assembly: CollectionBehavior(DisableTestParallelization = true)]
