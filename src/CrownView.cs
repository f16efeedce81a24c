public class CrownView : ModeView<CrownView> {
}
