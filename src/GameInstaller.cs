using Zenject;

/// <summary>
/// Scene bindings: one ProgressChecker shared by everything that injects it.
/// </summary>
public class GameInstaller : MonoInstaller
{
    public override void InstallBindings()
    {
        Container.Bind<ProgressChecker>().AsSingle();
    }
}
