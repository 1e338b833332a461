# Stand-in for EcUpgrade.bat, the partition script beside the calling tool, written in sh: the
# folder efi stands for the EFI partition and the link 'W:\' for its drive letter.
case "$1" in
    Create) mkdir -p efi && ln -sfn efi 'W:\' ;;
    Delete) rm -f 'W:\' ;;
esac
