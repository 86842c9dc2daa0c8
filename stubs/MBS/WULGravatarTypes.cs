// Stand-in for MBS.WULGravatarTypes of the WordPress login client: the Gravatar default image kinds
// that the login asks the site for.
namespace MBS
{
    public enum WULGravatarTypes { MysteryMan, Identicon, MonsterId, Wavatar, Retro, Blank }
}
