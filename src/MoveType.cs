// ground is the default part type (the road strip); mountain and skybox are the far layers.
public enum MoveType { ground, mountain, skybox }
